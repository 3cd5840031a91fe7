namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// Extends UnofficialUserIdentifier, so a fetched profile can be passed wherever an identifier is
/// expected, for example to GetProfileUrl. Every field is nullable, and the X page reader fills
/// only Id, Name, Username and AvatarUrl.
/// </summary>
public class UnofficialUserInfo : UnofficialUserIdentifier
{
    public string? Name { get; set; }

    public string? Bio { get; set; }

    public string? BioLink { get; set; }

    public string? AvatarUrl { get; set; }

    /// <summary>
    /// 账户类别
    /// </summary>
    public string? Category { get; set; }

    /// <summary>
    /// 用户上传的网站地址
    /// </summary>
    public string? WebSite { get; set; }

    /// <summary>
    /// 电话
    /// </summary>
    public string? Phone { get; set; }

    /// <summary>
    /// 邮箱
    /// </summary>
    public string? Email { get; set; }

    /// <summary>
    /// 地址
    /// </summary>
    public string? Address { get; set; }

    /// <summary>
    /// 是否在以隐私模式查看
    /// </summary>
    public bool? IsPrivate { get; set; }

    /// <summary>
    /// 是否已验证
    /// </summary>
    public bool? IsVerified { get; set; }

    /// <summary>
    /// 是否为商业账户
    /// </summary>
    public bool? IsBusiness { get; set; }
    
    /// <summary>
    /// 是否为商家账户
    /// </summary>
    public bool? IsSeller { get; set; }

    /// <summary>
    /// 曾今发过几个图文/视频
    /// </summary>
    public int? PostCount { get; set; }

    public int? LikeCount { get; set; }

    public int? FollowerCount { get; set; }

    public int? FollowingCount { get; set; }

    public int? FriendCount { get; set; }

    /// <summary>
    /// 注册时间戳
    /// </summary>
    public long? JoinedAt { get; set; }

    /// <summary>
    /// 语言
    /// </summary>
    public string? Language { get; set; }

    /// <summary>
    /// 区域
    /// </summary>
    public string? Region { get; set; }

    /// <summary>
    /// 账户是否可发送消息
    /// </summary>
    public bool? CanMessage { get; set; }

    /// <summary>
    /// 生日，不一定会有
    /// </summary>
    public DateOnly? Birthday { get; set; }

    /// <summary>
    /// 性别
    /// </summary>
    public Gender? Gender { get; set; }

    /// <summary>
    /// 聊天房间 Id
    /// 在一些平台上，用户之间私信会被创建为一个新的聊天房间，如果是这种情况，此处返回对应的聊天房间 Id
    /// </summary>
    public string? RoomId { get; set; }

    public long? LastActiveAt { get; set; }
    
    public Dictionary<string, string>? ExtensionData { get; set; }
}
