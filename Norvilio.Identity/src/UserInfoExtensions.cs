/*
 * Derives a user's platform access from UserInfo. Internal users get everything. A subscription's
 * ModuleId is matched against a SocialPlatformId, and an ExpiredAt of 0 means lifetime while any
 * other value is a Unix-seconds expiry. HasSubscribed and HasAvailableSubscription answer
 * yes-or-no questions, GetSubscribedPlatforms filters a platform catalog, and GetSubscriptions
 * builds a per-platform status list. App id 1 selects the MatrixAll catalog and any other id
 * selects OfficialApiAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvilio.Identity;
using Norvilio.SocialSdk;

namespace Norvilio.Identity;

public static class UserInfoExtensions
{
    public static bool HasSubscribed(this UserInfo userInfo, SocialPlatformId platformId)
    {
        var data = userInfo;

        if (data.IsInternalUser)
        {
            return true;
        }

        if (platformId == SocialPlatformId.General)
        {
            return true;
        }

        // A trial only counts when the user has no subscriptions at all. A user whose
        // subscriptions have all expired is not helped by a running trial.
        if (data.Subscriptions.Count == 0)
        {
            if (data.TrialEndedAt > 0)
            {
                if (data.TrialEndedAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    return true;
                }
            }

            return false;
        }

        var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        return data.Subscriptions.Any(x =>
        {
            if (x.ModuleId == (long)platformId)
            {
                // Example with now = 1000: an entry for this platform with ExpiredAt 0 or 1500
                // matches, but 900 or 1000 does not. Any keeps scanning, so a later unexpired
                // duplicate entry still counts.
                return x.ExpiredAt == 0 || x.ExpiredAt > ts;
            }

            return false;
        });
    }

    public static IReadOnlyList<SocialPlatform> GetSubscribedPlatforms(this UserInfo userInfo, long appId)
    {
        // Every id other than 1 picks OfficialApiAll, including the 2 used by the parameterless
        // GetSubscriptions.
        var platforms = appId == 1 ? SocialPlatform.MatrixAll : SocialPlatform.OfficialApiAll;

        var data = userInfo;

        if (data.IsInternalUser)
        {
            return platforms;
        }

        if (data.Subscriptions.Count == 0)
        {
            if (data.TrialEndedAt > 0)
            {
                if (data.TrialEndedAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    return platforms;
                }
            }

            return [];
        }

        var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // ModuleId is cast straight to SocialPlatformId, so an id absent from the catalog is never
        // selected. Adding General keeps that platform listed whenever any subscription exists,
        // even if all of them have expired.
        var platformIds = data.Subscriptions.Where(x => x.ExpiredAt == 0 || x.ExpiredAt > ts)
            .Select(x => (SocialPlatformId)x.ModuleId).ToHashSet();
        platformIds.Add(SocialPlatformId.General);

        var list = new List<SocialPlatform>();

        // The result follows catalog order, not subscription order.
        list.AddRange(platforms.Where(x => platformIds.Contains(x.Id)));

        return list.AsReadOnly();
    }

    public static IReadOnlyList<SocialPlatform> GetSubscribedPlatforms(this UserInfo userInfo)
    {
        return GetSubscribedPlatforms(userInfo, ServiceCapabilities.MatrixSocialSimulate);
    }

    /// <summary>
    /// Whether any platform is available: a lifetime or unexpired subscription, or (<paramref name="includeTrial"/>) a running trial.
    /// </summary>
    public static bool HasAvailableSubscription(this UserInfo userInfo, bool includeTrial = true)
    {
        var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // Unlike the per-platform checks, a running trial counts here even when subscriptions
        // exist, and an unexpired subscription to any module is enough.
        return userInfo.IsInternalUser ||
            (includeTrial && userInfo.TrialEndedAt > ts) ||
            userInfo.Subscriptions.Any(x => x.ExpiredAt == 0 || x.ExpiredAt > ts);
    }

    public static bool HasAvailableSubscription(this UserInfo userInfo, SocialPlatformId platformId)
    {
        // General is checked before anything else, so it is available regardless of the user's
        // data.
        if (platformId == SocialPlatformId.General)
        {
            return true;
        }

        var data = userInfo;

        if (data.IsInternalUser)
        {
            return true;
        }

        if (data.Subscriptions.Count == 0)
        {
            if (data.TrialEndedAt > 0 && data.TrialEndedAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return true;
            }

            return false;
        }

        // Only the first entry for the module is examined. An unexpired duplicate listed after an
        // expired one is ignored, which differs from HasSubscribed.
        var t = data.Subscriptions.FirstOrDefault(x => x.ModuleId == (long)platformId);

        if (t == null)
        {
            return false;
        }

        if (t.ExpiredAt == 0)
        {
            return true;
        }

        return t.ExpiredAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static List<UserSubscriptionItem> GetSubscriptions(this UserInfo userInfo, long appId)
    {
        var platforms = appId == 1 ? SocialPlatform.MatrixAll : SocialPlatform.OfficialApiAll;

        var data = userInfo;

        if (data.IsInternalUser)
        {
            return platforms.Select(x => new UserSubscriptionItem()
            {
                Platform = x,
                Status = UserSubscriptionStatus.Lifetime,
                ExpiredAt = 0,
                Avaiable = true,
            }).ToList();
        }


        // The capacity is sized from SocialOfficialApiPlatform.All whichever catalog is used; the
        // list grows past it if needed.
        var items = new List<UserSubscriptionItem>(SocialOfficialApiPlatform.All.Length);

        // During a trial with no subscriptions, every catalog platform, General included, is
        // reported as Trialed until the trial end. No Demo entry is appended on this path or on
        // the internal-user path.
        if (data.Subscriptions.Count == 0 && data.TrialEndedAt > 0 &&
            data.TrialEndedAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        {
            foreach (var platform in platforms)
            {
                items.Add(new UserSubscriptionItem()
                {
                    Platform = platform,
                    ExpiredAt = data.TrialEndedAt,
                    Status = UserSubscriptionStatus.Trialed,
                    Avaiable = true,
                });
            }

            return items;
        }

        // ToUnixTimeSeconds works from the UTC instant, so Now yields the same value as UtcNow.
        var ts = DateTimeOffset.Now.ToUnixTimeSeconds();

        foreach (var platform in platforms)
        {
            // General is left out of this list, while the trial and internal-user paths include
            // it.
            if (platform.Id == SocialPlatformId.General)
            {
                continue;
            }

            var expiredAt = data.Subscriptions.FirstOrDefault(x => x.ModuleId == (long)platform.Id)?.ExpiredAt;

            // Example with ts = 1000: no entry gives NotSubscribed, 0 gives Lifetime, 900 gives
            // Expired, and 1000 or 1500 gives Subscribed. An expiry equal to now still counts as
            // subscribed here.
            var status = expiredAt switch
            {
                null => UserSubscriptionStatus.NotSubscribed,
                0 => UserSubscriptionStatus.Lifetime,
                _ when expiredAt < ts => UserSubscriptionStatus.Expired,
                _ => UserSubscriptionStatus.Subscribed,
            };

            items.Add(new UserSubscriptionItem()
            {
                Platform = platform,
                ExpiredAt = expiredAt ?? 0,
                Status = status,
                Avaiable = status is UserSubscriptionStatus.Subscribed or UserSubscriptionStatus.Lifetime
            });
        }

        // Descending enum order puts Lifetime first, then Subscribed, Expired and NotSubscribed.
        // OrderByDescending is stable, so catalog order holds within each status.
        items = items.OrderByDescending(x => x.Status).ToList();

        // Demo is added after sorting, so it always stays last, as a lifetime entry.
        items.Add(new UserSubscriptionItem()
        {
            Platform = SocialPlatform.Demo,
            ExpiredAt = 0,
            Status = UserSubscriptionStatus.Lifetime,
            Avaiable = true,
        });

        return items;
    }

    public static List<UserSubscriptionItem> GetSubscriptions(this UserInfo userInfo)
    {
        return GetSubscriptions(userInfo, 2);
    }

}
