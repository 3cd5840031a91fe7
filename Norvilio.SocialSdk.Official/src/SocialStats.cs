/*
 * Tracks engagement counts for users and posts, where a null count means no value was reported and
 * is left out of JSON under one-letter names. Populate merges a snapshot into an existing one by
 * copying each non-null count that differs and advancing UpdatedAt, and it reports whether
 * anything changed. Any tells whether a snapshot carries any count at all. SocialUserStats adds
 * user-level counts and extends both methods, running the base merge first.
 */
using SourceGeneration.ChangeTracking;
using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;

/// <summary>
/// Privacy settings numbered from zero, with Public first and Private last.
/// </summary>
public enum TikTokiPrivacyLevel
{
    Public = 0,
    Followers,
    Friends,
    Private
}

[ChangeTracking(trackableBase: false)]
public partial class SocialStatsBase
{
    [JsonPropertyName("v")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public long? ViewCount { get; set; }

    [JsonPropertyName("l")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? LikeCount { get; set; }

    [JsonPropertyName("c")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? CommentCount { get; set; }

    [JsonPropertyName("s")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? ShareCount { get; set; }

    [JsonPropertyName("r")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? RepostCount { get; set; }

    [JsonPropertyName("q")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? QuoteCount { get; set; }

    [JsonPropertyName("a")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? SaveCount { get; set; }

    /// <summary>
    /// A zero value is omitted when writing JSON, and Populate only ever moves this value forward.
    /// </summary>
    [JsonPropertyName("t")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public partial long UpdatedAt { get; set; }

    /// <summary>
    /// UpdatedAt is not checked, so a snapshot that carries only a timestamp still counts as empty.
    /// </summary>
    public virtual bool Any()
    => ViewCount is not null ||
        LikeCount is not null ||
        CommentCount is not null ||
        ShareCount is not null ||
        RepostCount is not null ||
        QuoteCount is not null ||
        SaveCount is not null;

    /// <summary>
    /// A null source count never clears a value here, and counts are copied even when
    /// stats.UpdatedAt is older. Example: with ViewCount 8 and LikeCount 3 here, merging ViewCount
    /// 10 and LikeCount null gives ViewCount 10, LikeCount 3, and returns true.
    /// </summary>
    public virtual bool Populate(SocialStatsBase stats)
    {
        if (stats is null) { return false; }

        var changed = false;

        if (stats.CommentCount is not null && stats.CommentCount != CommentCount)
        {
            CommentCount = stats.CommentCount;
            changed = true;
        }

        if (stats.ViewCount is not null && stats.ViewCount != ViewCount)
        {
            ViewCount = stats.ViewCount;
            changed = true;
        }

        if (stats.RepostCount is not null && stats.RepostCount != RepostCount)
        {
            RepostCount = stats.RepostCount;
            changed = true;
        }

        if (stats.SaveCount is not null && stats.SaveCount != SaveCount)
        {
            SaveCount = stats.SaveCount;
            changed = true;
        }

        if (stats.ShareCount is not null && stats.ShareCount != ShareCount)
        {
            ShareCount = stats.ShareCount;
            changed = true;
        }

        if (stats.LikeCount is not null && stats.LikeCount != LikeCount)
        {
            LikeCount = stats.LikeCount;
            changed = true;
        }

        if (stats.QuoteCount is not null && stats.QuoteCount != QuoteCount)
        {
            QuoteCount = stats.QuoteCount;
            changed = true;
        }

        // Only a strictly later timestamp replaces the current one, so an equal value does not
        // count as a change.
        if (stats.UpdatedAt > UpdatedAt)
        {
            UpdatedAt = stats.UpdatedAt;
            changed = true;
        }

        return changed;
    }
}

public class SocialUserStats : SocialStatsBase
{
    [JsonPropertyName("p")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? PostCount { get; set; }

    [JsonPropertyName("f")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? FollowerCount { get; set; }

    [JsonPropertyName("g")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? FollowingCount { get; set; }

    public override bool Any()
        => FollowerCount is not null
        || FollowingCount is not null
        || PostCount is not null
        || base.Any();

    /// <summary>
    /// This is an overload, not an override. Through a SocialStatsBase reference only the base
    /// merge runs, which skips PostCount, FollowerCount and FollowingCount.
    /// </summary>
    public bool Populate(SocialUserStats stats)
    {
        if (stats is null) { return false; }

        // The result of the shared-count merge is kept, so a change there still returns true even
        // if no user count differs.
        var changed = base.Populate(stats);

        if (stats.PostCount is not null && stats.PostCount != PostCount)
        {
            PostCount = stats.PostCount;
            changed = true;
        }

        if (stats.FollowerCount is not null && stats.FollowerCount != FollowerCount)
        {
            FollowerCount = stats.FollowerCount;
            changed = true;
        }

        if (stats.FollowingCount is not null && stats.FollowingCount != FollowingCount)
        {
            FollowingCount = stats.FollowingCount;
            changed = true;
        }

        return changed;
    }

    /// <summary>
    /// One shared instance with every count null. Its setters are public, so a write to it is seen
    /// by every holder.
    /// </summary>
    public static new readonly SocialUserStats Empty = new();
}

public class SocialPostStats : SocialStatsBase
{
    /// <summary>
    /// One shared instance with every count null, reachable by all callers.
    /// </summary>
    public static new readonly SocialPostStats Empty = new();
}
