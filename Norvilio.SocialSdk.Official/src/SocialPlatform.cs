namespace Norvilio.SocialSdk;

/// <summary>
/// Platform ids; as <see cref="long"/> they are the module ids of the user's subscriptions.
/// </summary>
public enum SocialPlatformId
{
    Unknown = 0,
    General = 1,
    TikTok = 2,
    Facebook = 3,
    Instagram = 4,
    X = 5,
    Threads = 6,
    Website = 7,
    /// <summary>The built-in demo platform is the general one, which every subscription includes.</summary>
    Virtual = General,
}

/// <summary>
/// What the automation (the simulated browser) can do on a platform.
/// </summary>
[Flags]
public enum SocialAutomationSupports
{
    None = 0,
    Login = 1,
}

/// <summary>
/// The platform catalogue: one instance per platform.
/// </summary>
public sealed class SocialPlatform
{
    private SocialPlatform(SocialPlatformId id, string name)
    {
        Id = id;
        Name = name;
    }

    public SocialPlatformId Id { get; }

    public string Name { get; }

    public SocialAutomationSupports AutomationSupports { get; private init; }

    public static readonly SocialPlatform TikTok = new(SocialPlatformId.TikTok, "TikTok") { AutomationSupports = SocialAutomationSupports.Login };
    public static readonly SocialPlatform Facebook = new(SocialPlatformId.Facebook, "Facebook") { AutomationSupports = SocialAutomationSupports.Login };
    public static readonly SocialPlatform Instagram = new(SocialPlatformId.Instagram, "Instagram") { AutomationSupports = SocialAutomationSupports.Login };
    public static readonly SocialPlatform X = new(SocialPlatformId.X, "X") { AutomationSupports = SocialAutomationSupports.Login };
    public static readonly SocialPlatform Threads = new(SocialPlatformId.Threads, "Threads") { AutomationSupports = SocialAutomationSupports.Login };
    public static readonly SocialPlatform Website = new(SocialPlatformId.Website, "网站");
    public static readonly SocialPlatform Demo = new(SocialPlatformId.Virtual, "演示");
    public static readonly SocialPlatform General = Demo;

    /// <summary>The platforms of the matrix app (app id 1).</summary>
    public static readonly IReadOnlyList<SocialPlatform> MatrixAll = [General, TikTok, Facebook, Instagram, X, Threads, Website];

    /// <summary>The platforms reached through their official APIs (the other apps).</summary>
    public static readonly IReadOnlyList<SocialPlatform> OfficialApiAll = [General, TikTok, Facebook, Instagram, X, Threads];

    private static readonly Dictionary<SocialPlatformId, SocialPlatform> ById = MatrixAll.ToDictionary(x => x.Id);

    /// <summary>The catalogue entry of the id; an id outside the catalogue gets an entry named after it.</summary>
    public static SocialPlatform GetPlatform(SocialPlatformId id)
        => ById.TryGetValue(id, out var platform) ? platform : new SocialPlatform(id, id.ToString());

    public override string ToString() => Name;
}

public enum SocialOfficialApiPlatformId
{
    TikTok = 1,
    TikTokBusiness,
    Facebook,
    Instagram,
    Threads,
    YouTube,
    X,
    TelegramBot,
    OfficialWebsite,
    XiaoHongShu,
}

/// <summary>
/// The platforms reached through their official APIs (Omni accounts).
/// </summary>
public sealed class SocialOfficialApiPlatform
{
    private SocialOfficialApiPlatform(SocialOfficialApiPlatformId id, string name)
    {
        Id = id;
        Name = name;
    }

    public SocialOfficialApiPlatformId Id { get; }

    public string Name { get; }

    /// <summary>The counts the platform's API reports for a user, and for a post.</summary>
    public SocialInsights UserInsights { get; private init; }
    public SocialInsights PostInsights { get; private init; }

    private const SocialInsights Counts = SocialInsights.PostViews | SocialInsights.PostLikes | SocialInsights.PostComments;

    public static readonly SocialOfficialApiPlatform TikTok = new(SocialOfficialApiPlatformId.TikTok, "TikTok") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares };
    public static readonly SocialOfficialApiPlatform TikTokBusiness = new(SocialOfficialApiPlatformId.TikTokBusiness, "TikTok Business") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares };
    public static readonly SocialOfficialApiPlatform Facebook = new(SocialOfficialApiPlatformId.Facebook, "Facebook") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares };
    public static readonly SocialOfficialApiPlatform Instagram = new(SocialOfficialApiPlatformId.Instagram, "Instagram") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares | SocialInsights.PostSaves };
    public static readonly SocialOfficialApiPlatform Threads = new(SocialOfficialApiPlatformId.Threads, "Threads") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares };
    public static readonly SocialOfficialApiPlatform YouTube = new(SocialOfficialApiPlatformId.YouTube, "YouTube") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts };
    public static readonly SocialOfficialApiPlatform X = new(SocialOfficialApiPlatformId.X, "X") { UserInsights = SocialInsights.UserFollowers, PostInsights = Counts | SocialInsights.PostShares | SocialInsights.PostSaves };
    public static readonly SocialOfficialApiPlatform TelegramBot = new(SocialOfficialApiPlatformId.TelegramBot, "Telegram Bot");

    public static readonly SocialOfficialApiPlatform[] All = [TikTok, TikTokBusiness, Facebook, Instagram, Threads, YouTube, X, TelegramBot];

    public override string ToString() => Name;
}
