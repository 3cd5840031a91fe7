using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.SocialSdk.Unofficial.Facebook;
using StandIn.Server;

namespace Norvilio.Autorun.Tests.SocialSdk;

public class SocialUnofficialClientTests : IAsyncLifetime
{
    WebApplication _server = null!;
    ServiceProvider _services = null!;

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        // In Program.Main's order: the social data client first, the unofficial clients after.
        var services = new ServiceCollection();
        services.AddSocialDataClient(_server.Urls.First());
        services.AddSocialUnofficialClient(() => Path.GetTempPath());
        _services = services.BuildServiceProvider();
    }

    public async Task DisposeAsync()
    {
        await _services.DisposeAsync();
        await _server.DisposeAsync();
    }

    [Fact]
    public async Task FacebookLocationsAreKeptOnTheServerAndAnUnknownRegionIsNull()
    {
        var store = _services.GetRequiredService<IFacebookLocationStore>();
        Assert.Null(await store.GetLocationIdAsync("Los Angeles, CA"));

        await store.SetLocationIdAsync("Los Angeles, CA", 112259425461431, "Los Angeles");
        var otherClient = new ServiceCollection().AddSocialDataClient(_server.Urls.First()).BuildServiceProvider();
        Assert.Equal(112259425461431, await otherClient.GetRequiredService<IFacebookLocationStore>().GetLocationIdAsync("Los Angeles, CA"));

        Assert.Null(await _services.GetRequiredService<SocialDataClient>().GetTikTokUserRegionAsync(42, default));
    }

    [Fact]
    public void XPageContentGivesTheFirstUserOrNothing()
    {
        var client = _services.GetRequiredService<UnofficialApiClientFactory>().Create(SocialPlatformId.X);
        var page = """
            <html><head><script type="text/javascript" nonce="n1">window.__INITIAL_STATE__={"entities":{"users":{"entities":{
            "44196397":{"id_str":"44196397","name":"Ann Lee","screen_name":"annlee","profile_image_url_https":"https://img.example/a.jpg"},
            "17":{"id_str":"17","name":"Bob","screen_name":"bob"}}}}};window.__META_DATA__={};</script></head></html>
            """;

        var user = client.ExtractUserInfoFromPageContent(page, throwOnError: false);
        Assert.True(user.IsOk);
        Assert.Equal((44196397L, "Ann Lee", "annlee", "https://img.example/a.jpg"),
            (user.Value.Id, user.Value.Name, user.Value.Username, user.Value.AvatarUrl));

        var none = client.ExtractUserInfoFromPageContent("<html><body>x.com</body></html>", throwOnError: false);
        Assert.True(none.IsOk);
        Assert.Null(none.Value);
    }
}
