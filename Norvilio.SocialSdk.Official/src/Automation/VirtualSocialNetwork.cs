using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// The people and groups of the virtual platform, generated on the machine (no request leaves it):
/// a search term, a user id or a group id always gives the same users, groups and members, whose
/// profiles mix the term with other topics and whose avatars show their gender (hair length) and
/// age (grey hair).
/// </summary>
public static class VirtualSocialNetwork
{
    private static readonly string[] First = ["Alex", "Sam", "Jamie", "Robin", "Taylor", "Jordan", "Casey", "Morgan", "Riley", "Avery", "Lina", "Omar"];
    private static readonly string[] Last = ["Lee", "Chen", "Garcia", "Smith", "Wang", "Brown", "Kim", "Lopez", "Martin", "Young", "Silva", "Khan"];
    private static readonly string[] Topics = ["travel", "football", "cooking", "gaming", "music", "fitness", "movies", "pets"];
    private static readonly string[] Regions = ["US", "GB", "DE", "FR", "BR", "JP", "IN", "ES", "CN", "MX"];
    private static readonly string[] Languages = ["en", "en", "de", "fr", "pt", "ja", "hi", "es", "zh", "es"];

    /// <summary>
    /// One page (0-based) of the users a search for the term finds; an empty page ends it.
    /// </summary>
    public static IReadOnlyList<UnofficialUserInfo> Search(string term, int page, int pageSize = 10)
        => page >= 3 ? [] : [.. Enumerable.Range(page * pageSize, pageSize).Select(i => CreateUser(Hash($"{term}#{i}"), term))];

    /// <summary>
    /// The followers (or following, friends...) of a user: the same ones each time.
    /// </summary>
    public static IReadOnlyList<UnofficialUserInfo> GetRelatedUsers(long userId, string relation, int count = 8)
        => [.. Enumerable.Range(0, count).Select(i => CreateUser(Hash($"{userId}/{relation}/{i}"), null))];

    /// <summary>
    /// The user with the id (a generated user's, from 1 000 000) or the username (3 to 30 letters,
    /// digits, '_' or '.'); null when no such user exists.
    /// </summary>
    public static UnofficialUserInfo? GetUser(long id, string? username) => Find(id, username, 1_000_000, "", h => CreateUser(h, null));

    /// <summary>
    /// One page (0-based) of the groups a search for the term finds; an empty page ends it.
    /// </summary>
    public static IReadOnlyList<UnofficialGroupInfo> SearchGroups(string term, int page, int pageSize = 5)
        => page >= 2 ? [] : [.. Enumerable.Range(page * pageSize, pageSize).Select(i => CreateGroup(Hash($"group:{term}#{i}"), term))];

    /// <summary>The members of a group: the same ones each time.</summary>
    public static IReadOnlyList<UnofficialUserInfo> GetGroupMembers(long groupId, int count = 8)
        => [.. Enumerable.Range(0, count).Select(i => CreateUser(Hash($"{groupId}/member/{i}"), null))];

    /// <summary>
    /// The group with the id (a generated group's, from 1 000 000 000) or the username (as a
    /// user's); null when no such group exists.
    /// </summary>
    public static UnofficialGroupInfo? GetGroup(long id, string? username) => Find(id, username, 1_000_000_000, "group", h => CreateGroup(h, null));

    /// <summary>The user or group (of the hashes prefixed so) with the username or the id from firstId.</summary>
    private static T? Find<T>(long id, string? username, long firstId, string prefix, Func<uint, T> create) where T : UnofficialIdentifier
    {
        if (username != null)
        {
            if (!System.Text.RegularExpressions.Regex.IsMatch(username, "^[A-Za-z0-9_.]{3,30}$"))
                return null;
            var found = create(Hash($"@{prefix}{username.ToLowerInvariant()}"));
            found.Username = username;
            return found;
        }
        if (id < firstId)
            return null;
        var byId = create(Hash($"{prefix}#{id}"));
        byId.Id = id;
        return byId;
    }

    private static readonly Dictionary<Guid, Queue<DateTimeOffset>> Touches = [];

    /// <summary>How many touches an account may do in an hour before the platform limits it.</summary>
    public static int HourlyTouchLimit { get; set; } = 30;

    /// <summary>
    /// Sends a message (or a comment, follow or like) from the account to the user. A private
    /// user takes none and one who turned messages off takes no message; an account over the
    /// hourly limit is rate limited.
    /// </summary>
    public static VirtualTouchResult Touch(Guid account, UnofficialUserInfo user, bool message)
    {
        var now = DateTimeOffset.UtcNow;
        lock (Touches)
        {
            if (!Touches.TryGetValue(account, out var times))
                Touches[account] = times = new();
            while (times.Count > 0 && times.Peek() < now.AddHours(-1))
                times.Dequeue();
            if (times.Count >= HourlyTouchLimit)
                return VirtualTouchResult.RateLimited;
            times.Enqueue(now);
        }
        return user.IsPrivate == true || message && user.CanMessage == false ? VirtualTouchResult.Refused : VirtualTouchResult.Done;
    }

    private static UnofficialUserInfo CreateUser(uint h, string? term)
    {
        var rnd = new Random((int)h);
        var female = rnd.Next(2) == 0;
        var age = 16 + rnd.Next(50);
        var region = rnd.Next(Regions.Length);
        // Most users found by a term talk about it; the others are off topic.
        var topic = term != null && rnd.Next(10) < 6 ? term : Topics[rnd.Next(Topics.Length)];
        var name = $"{First[rnd.Next(First.Length)]} {Last[rnd.Next(Last.Length)]}";
        return new UnofficialUserInfo
        {
            Id = 1_000_000 + h % 900_000_000,
            Username = $"{name.Replace(' ', '_').ToLowerInvariant()}{h % 1000}",
            Name = name,
            Bio = rnd.Next(4) == 0 ? $"{topic} shop and wholesale supplier" : $"I love {topic}. Sharing {topic} reviews and daily life.",
            AvatarUrl = Avatar(rnd.Next(360), female, age),
            Region = Regions[region],
            Language = Languages[region],
            PostCount = rnd.Next(500),
            FollowerCount = rnd.Next(20_000),
            FollowingCount = rnd.Next(2_000),
            FriendCount = rnd.Next(500),
            IsPrivate = rnd.Next(10) == 0,
            IsVerified = rnd.Next(8) == 0,
            IsBusiness = rnd.Next(4) == 0,
            IsSeller = rnd.Next(6) == 0,
            CanMessage = rnd.Next(10) != 0,
            LastActiveAt = DateTimeOffset.UtcNow.AddDays(-rnd.Next(60)).ToUnixTimeSeconds(),
        };
    }

    private static UnofficialGroupInfo CreateGroup(uint h, string? term)
    {
        var rnd = new Random((int)h);
        var topic = term != null && rnd.Next(10) < 7 ? term : Topics[rnd.Next(Topics.Length)];
        // Groups of traders, of buyers sharing deals, or of both.
        var (name, bio) = rnd.Next(3) switch
        {
            0 => ($"{topic} wholesale suppliers", $"Factory and distributor contacts for {topic}, bulk orders."),
            1 => ($"{topic} deals and reviews", $"Share your {topic} haul, coupon and recommendation."),
            _ => ($"{topic} lovers", $"Everything about {topic}: suppliers, deals and reviews."),
        };
        return new UnofficialGroupInfo
        {
            Id = 1_000_000_000 + h % 900_000_000,
            Username = $"{name.Replace(' ', '_').ToLowerInvariant()}{h % 1000}",
            Name = name,
            Bio = bio,
            AvatarUrl = Avatar(rnd.Next(360), false, 16),
            MemberCount = 50 + rnd.Next(50_000),
        };
    }

    /// <summary>
    /// A face: long hair for a woman, short for a man; the older, the greyer the hair.
    /// </summary>
    private static string Avatar(int hue, bool female, int age)
    {
        var grey = Math.Clamp((age - 16) * 80 / 50, 0, 80);
        var hair = female
            ? "<rect class='hair' x='12' y='10' width='40' height='46' rx='18'"
            : "<rect class='hair' x='16' y='10' width='32' height='14' rx='7'";
        var svg = $"<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 64 64'><rect width='64' height='64' fill='hsl({hue},50%,85%)'/>" +
                  $"{hair} fill='hsl(30,{80 - grey}%,{12 + grey}%)'/><circle cx='32' cy='30' r='14' fill='#f2c9a0'/></svg>";
        return "data:image/svg+xml;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(svg));
    }

    private static uint Hash(string s) => s.Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u);
}

public enum VirtualTouchResult
{
    Done,
    Refused,
    RateLimited,
}
