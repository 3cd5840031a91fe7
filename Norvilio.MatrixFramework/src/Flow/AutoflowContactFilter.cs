using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The filter decisions on contacts and groups: the rules of the options first (a rule whose value
/// is unknown passes, unless it is strict), then the AI match score against the review band.
/// </summary>
public static class AutoflowContactFilter
{
    /// <summary>
    /// Whether the AI score is needed: not when the band is empty or its Max is 0.
    /// </summary>
    public static bool NeedsMatchScore(this AutoflowContactFilterOptions options)
        => !options.AIMatchThreshold.IsEmpty && options.AIMatchThreshold.Max is not 0;

    /// <param name="regions">The business's countries (two-letter codes); empty = any.</param>
    /// <param name="languages">The business's languages (two-letter codes); empty = any.</param>
    public static (FilterStatus Status, FilterDeniedReason Reason) Evaluate(this AutoflowContactFilterOptions options,
        SocialContactEntity contact, int? score, Func<string, bool>? inRegions, IReadOnlyCollection<string> languages, DateOnly today)
    {
        var age = contact.Birthday is { } birthday ? today.Year - birthday.Year - (today.DayOfYear < birthday.DayOfYear ? 1 : 0) : (int?)null;
        var rules = Check(options.IsPrivate, contact.IsPrivate) && Check(options.IsVerified, contact.IsVerified)
            && Check(options.IsBusiness, contact.IsBusiness) && Check(options.IsSeller, contact.IsSeller)
            && Check(options.PostCount, contact.PostCount) && Check(options.FollowerCount, contact.FollowerCount)
            && Check(options.FollowingCount, contact.FollowingCount) && Check(options.FriendCount, contact.FriendCount)
            && Check(options.Age, age)
            && Check(options.Gender.Mode, contact.Gender is null or Gender.Unknown ? null : contact.Gender == options.Gender.Value)
            && Check(options.LastActive.Mode, contact.LastActiveAt is { } last
                ? DateTimeOffset.FromUnixTimeSeconds(last).Date >= today.ToDateTime(TimeOnly.MinValue).AddDays(-options.LastActive.Value)
                : null)
            && Check(options.Region, inRegions == null ? true : contact.Region is { } region ? inRegions(region) : null)
            // The language counts only where no region decided, and English never decides.
            && (options.Region != FilterMode.None && contact.Region != null || languages.Count == 0 || contact.Language == "en"
                || Check(options.Language, contact.Language is { } language ? languages.Contains(language) : null));
        return rules ? Decide(options.AIMatchThreshold, score) : (FilterStatus.Deny, FilterDeniedReason.RuleMismatch);
    }

    /// <summary>
    /// The filter decision on one group: its member count, then the AI match score against the review band.
    /// </summary>
    public static (FilterStatus Status, FilterDeniedReason Reason) Evaluate(this AutoflowGroupFilterOptions options, int? memberCount, int? score)
        => Check(options.MemberCount, memberCount) ? Decide(options.FilterScoreReviewThreshold, score) : (FilterStatus.Deny, FilterDeniedReason.RuleMismatch);

    /// <summary>
    /// A score at or above the band's Max passes, one below its Min fails, any other (or none)
    /// waits for review; an empty band (or Max 0) passes without a score.
    /// </summary>
    private static (FilterStatus Status, FilterDeniedReason Reason) Decide(IntegerRange band, int? score) => score switch
    {
        _ when band.IsEmpty || band.Max is 0 => (FilterStatus.Allow, FilterDeniedReason.None),
        null => (FilterStatus.Review, FilterDeniedReason.None),
        _ when score >= band.Max => (FilterStatus.Allow, FilterDeniedReason.None),
        _ when score < band.Min => (FilterStatus.Deny, FilterDeniedReason.LowMatchScore),
        _ => (FilterStatus.Review, FilterDeniedReason.None),
    };

    private static bool Check(FilterMode mode, bool? passed) => mode == FilterMode.None || (passed ?? mode != FilterMode.Strict);

    private static bool Check(BooleanCondition condition, bool? value) => Check(condition.Mode, value is { } v ? v == condition.Value : null);

    private static bool Check(RangeCondition condition, int? value)
        => Check(condition.Mode, value is { } v ? v >= condition.Value.Min && (condition.Value.Max is not { } max || v <= max) : null);
}
