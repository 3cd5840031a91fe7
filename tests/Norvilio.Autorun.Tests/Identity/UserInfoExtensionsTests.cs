using Norvilio.Identity;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Identity;

public class UserInfoExtensionsTests
{
    [Fact]
    public void AnUnpaidUserHasOnlyTheGeneralAndDemoPlatforms()
    {
        var user = new UserInfo();

        Assert.False(user.HasAvailableSubscription(SocialPlatformId.TikTok));
        Assert.False(user.HasSubscribed(SocialPlatformId.TikTok));
        Assert.True(user.HasSubscribed(SocialPlatformId.General));
        Assert.Empty(user.GetSubscribedPlatforms(1));
        var items = user.GetSubscriptions(1);
        Assert.All(items.SkipLast(1), x => Assert.False(x.Avaiable));
        Assert.Same(SocialPlatform.Demo, items[^1].Platform);
        Assert.True(items[^1].Avaiable);
    }

    [Fact]
    public void APaidUserHasItsUnexpiredSubscriptions()
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var user = new UserInfo
        {
            Subscriptions =
            [
                new() { ModuleId = (long)SocialPlatformId.TikTok, ExpiredAt = 0 },
                new() { ModuleId = (long)SocialPlatformId.X, ExpiredAt = now + 3600 },
                new() { ModuleId = (long)SocialPlatformId.Facebook, ExpiredAt = now - 1 },
            ]
        };

        Assert.True(user.HasAvailableSubscription(SocialPlatformId.TikTok));
        Assert.True(user.HasSubscribed(SocialPlatformId.X));
        Assert.False(user.HasAvailableSubscription(SocialPlatformId.Facebook));
        Assert.False(user.HasSubscribed(SocialPlatformId.Instagram));
        Assert.Equal([SocialPlatformId.General, SocialPlatformId.TikTok, SocialPlatformId.X],
            user.GetSubscribedPlatforms(1).Select(x => x.Id));
        var status = user.GetSubscriptions(1).ToDictionary(x => x.Platform.Id, x => x.Status);
        Assert.Equal(UserSubscriptionStatus.Lifetime, status[SocialPlatformId.TikTok]);
        Assert.Equal(UserSubscriptionStatus.Subscribed, status[SocialPlatformId.X]);
        Assert.Equal(UserSubscriptionStatus.Expired, status[SocialPlatformId.Facebook]);
        Assert.Equal(UserSubscriptionStatus.NotSubscribed, status[SocialPlatformId.Instagram]);
    }
}
