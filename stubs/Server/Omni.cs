// Stand-in for the maker's Omni service (OmniAddress, /api/v1/): each user's official-API accounts
// with their insights, and quick replies, kept in memory. It answers what the program reads: the
// accounts, an account's insights, the stats (the accounts' counts summed per platform, for today)
// and the quick replies. Accounts come from an authorization the platform reports, which cannot
// happen here: the state starts empty.
using System.Security.Claims;
using System.Text.Json.Serialization;

namespace StandIn.Server;

/// <summary>An account's counts, as SocialUserStats sends them.</summary>
public sealed class OmniInsight
{
    [JsonPropertyName("f")] public int? FollowerCount { get; set; }
    [JsonPropertyName("v")] public long? ViewCount { get; set; }
    [JsonPropertyName("l")] public int? LikeCount { get; set; }
    [JsonPropertyName("c")] public int? CommentCount { get; set; }
    [JsonPropertyName("s")] public int? ShareCount { get; set; }
    [JsonPropertyName("a")] public int? SaveCount { get; set; }
    [JsonPropertyName("t")] public long UpdatedAt { get; set; }
}

public sealed class OmniAccountEntry
{
    [JsonPropertyName("i")] public long Id { get; init; }
    [JsonIgnore] public Guid UserId { get; init; }
    /// <summary>SocialOfficialApiPlatformId.</summary>
    [JsonPropertyName("p")] public int Platform { get; init; }
    [JsonPropertyName("r")] public required string RawId { get; init; }
    [JsonPropertyName("n")] public string? Name { get; init; }
    [JsonPropertyName("z")] public bool IsAuthorized { get; set; } = true;
    [JsonPropertyName("s")] public OmniInsight? Insight { get; set; }
}

public sealed record OmniQuickReplyEntry([property: JsonPropertyName("i")] long Id, [property: JsonIgnore] Guid UserId,
    [property: JsonPropertyName("t")] string Text);

public sealed class OmniStore
{
    readonly List<OmniAccountEntry> _accounts = [];
    readonly List<OmniQuickReplyEntry> _quickReplies = [];
    readonly Lock _lock = new();
    long _id;

    public OmniAccountEntry AddAccount(Guid userId, int platform, string rawId, string? name, OmniInsight insight)
    {
        lock (_lock)
        {
            var account = new OmniAccountEntry { Id = ++_id, UserId = userId, Platform = platform, RawId = rawId, Name = name, Insight = insight };
            _accounts.Add(account);
            return account;
        }
    }

    public List<OmniAccountEntry> GetAccounts(Guid userId)
    {
        lock (_lock)
            return _accounts.Where(x => x.UserId == userId).ToList();
    }

    public List<OmniQuickReplyEntry> GetQuickReplies(Guid userId)
    {
        lock (_lock)
            return _quickReplies.Where(x => x.UserId == userId).ToList();
    }
}

public static class OmniEndpoints
{
    static Guid UserId(ClaimsPrincipal user) => Guid.Parse(user.FindFirstValue(ClaimTypes.NameIdentifier)!);

    public static void Map(RouteGroupBuilder api)
    {
        var omni = api.MapGroup("").RequireAuthorization();
        omni.MapGet("/query/account", (bool state, ClaimsPrincipal user, OmniStore store) =>
            store.GetAccounts(UserId(user)).Select(x => new OmniAccountEntry
            {
                Id = x.Id, Platform = x.Platform, RawId = x.RawId, Name = x.Name, IsAuthorized = x.IsAuthorized,
                Insight = state ? x.Insight : null,
            }));
        omni.MapGet("/core/account/{id:long}/insight", (long id, ClaimsPrincipal user, OmniStore store) =>
            store.GetAccounts(UserId(user)).FirstOrDefault(x => x.Id == id) is { } account
                ? Results.Json(account.Insight ?? new OmniInsight())
                : Results.NotFound());
        omni.MapGet("/stats", (ClaimsPrincipal user, OmniStore store) =>
        {
            var today = DateTimeOffset.UtcNow.Date;
            return store.GetAccounts(UserId(user)).GroupBy(x => x.Platform).Select(x => new Dictionary<string, long>
            {
                ["p"] = x.Key,
                ["d"] = new DateTimeOffset(today, TimeSpan.Zero).ToUnixTimeSeconds(),
                ["v"] = x.Sum(a => a.Insight?.ViewCount ?? 0),
                ["f"] = x.Sum(a => a.Insight?.FollowerCount ?? 0),
                ["c"] = x.Sum(a => a.Insight?.CommentCount ?? 0),
                ["l"] = x.Sum(a => a.Insight?.LikeCount ?? 0),
                ["a"] = x.Sum(a => a.Insight?.SaveCount ?? 0),
                ["s"] = x.Sum(a => a.Insight?.ShareCount ?? 0),
            });
        });
        omni.MapGet("/quickreply", (ClaimsPrincipal user, OmniStore store) => store.GetQuickReplies(UserId(user)));
    }
}
