namespace Norvilio.Identity;

/// <summary>
/// The signed-in user, as the server returns it in <see cref="UserBrandInfo.User"/>.
/// </summary>
public class UserInfo
{
    public string UserName { get; set; }

    public UserType Type { get; set; }

    public string ShareCode { get; set; }

    public bool IsInternalUser { get; set; }

    public bool IsTrialed { get; set; }

    /// <summary>
    /// 试用结束时间 (unix s), 0 = 无试用
    /// </summary>
    public long TrialEndedAt { get; set; }

    public List<UserSubscription> Subscriptions { get; set; } = [];

    public List<string> Permissions { get; set; } = [];

    public bool HasOneSiteTemplateManagedPermission => Permissions.Contains(UserPermissions.OneSiteTemplateManagedPermission);
}

public class UserSubscription
{
    /// <summary>
    /// 模块 (平台) Id
    /// </summary>
    public long ModuleId { get; set; }

    /// <summary>
    /// 过期时间 (unix s), 0 = 永久
    /// </summary>
    public long ExpiredAt { get; set; }
}

public class ContactInfo
{
}
