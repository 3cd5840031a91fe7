using Norvilio.Omni.Services;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;

namespace Norvilio.Omni;

/// <summary>
/// The stats of the user's Omni accounts, one count per card of the stats view.
/// </summary>
public class OmniStats(IReadOnlyList<OmniApiStats> days)
{
    public OmniInsightsStats ViewStats { get; } = new(SocialInsights.PostViews, days, x => x.Views);
    public OmniInsightsStats FollowerStats { get; } = new(SocialInsights.UserFollowers, days, x => x.Followers);
    public OmniInsightsStats CommentStats { get; } = new(SocialInsights.PostComments, days, x => x.Comments);
    public OmniInsightsStats LikeStats { get; } = new(SocialInsights.PostLikes, days, x => x.Likes);
    public OmniInsightsStats FavoriteStats { get; } = new(SocialInsights.PostSaves, days, x => x.Saves);
    public OmniInsightsStats ShareStats { get; } = new(SocialInsights.PostShares, days, x => x.Shares);
}

/// <summary>
/// One count over the days the server reports: its total on the last day, the change from the day
/// before, and each day's total (the trend line).
/// </summary>
public class OmniInsightsStats(SocialInsights insights, IReadOnlyList<OmniApiStats> stats, Func<OmniApiStats, long> count)
{
    private readonly long _lastDay = stats.Count == 0 ? 0 : stats.Max(x => x.Day);

    public SocialInsights Insights { get; } = insights;

    public List<double> Days { get; } = stats.GroupBy(x => x.Day).OrderBy(x => x.Key).Select(x => (double)x.Sum(count)).ToList();

    public long Total => (long)Days.LastOrDefault();

    public long Change => Days.Count < 2 ? 0 : (long)(Days[^1] - Days[^2]);

    public long GetPlatformTotal(SocialOfficialApiPlatformId platform)
        => stats.Where(x => x.Day == _lastDay && x.Platform == platform).Sum(count);
}
