namespace Norvilio.SocialSdk;

/// <summary>
/// Sign-in state of a platform account. The screens use several names for one state: the first
/// name is the canonical one and the others point at it.
/// </summary>
public enum SocialLoginStatus
{
    Initial = 0,
    LoggedOut = Initial,
    LoggedIn = 1,
    Logged = LoggedIn,
    Online = LoggedIn,
    Expired = 2,
    Offline = Expired,
    Suspended = 3,
    Restricted = Suspended,
    Verification = 4,
    UnderReview = Verification,
    Pending = Verification,
}

public static class SocialLoginStatusExtensions
{
    public static string ToDisplayText(this SocialLoginStatus status) => status switch
    {
        SocialLoginStatus.Initial => "未登录",
        SocialLoginStatus.LoggedIn => "已登录",
        SocialLoginStatus.Expired => "登录已过期",
        SocialLoginStatus.Suspended => "已封禁",
        SocialLoginStatus.Verification => "疑似风控",
        _ => status.ToString(),
    };
}
