namespace Norvilio.MatrixFramework;

public static class MatrixDisplayTextExtensions
{
    public static string ToDisplayText(this MatrixOperationType type) => type switch
    {
        MatrixOperationType.None => "无",
        MatrixOperationType.Global => "全局",
        MatrixOperationType.Test => "测试",
        MatrixOperationType.Login => "登录账号",
        MatrixOperationType.PerformingBrowserLogin => "授权 API",
        MatrixOperationType.RefreshingLoginState => "刷新登录状态",
        MatrixOperationType.RefreshingInsights => "刷新数据",
        MatrixOperationType.EditingName => "修改昵称",
        MatrixOperationType.EditingProfile => "修改资料",
        MatrixOperationType.UpdatingAvatar => "修改头像",
        MatrixOperationType.Collect => "采集",
        MatrixOperationType.GetContacts => "获取联系人",
        MatrixOperationType.GetPosts => "获取帖子",
        MatrixOperationType.GetUserPosts => "获取用户帖子",
        MatrixOperationType.GetUserActivity => "获取用户动态",
        MatrixOperationType.UserSearch => "用户搜索",
        MatrixOperationType.PostSearch => "帖子搜索",
        MatrixOperationType.PageSearch => "公共主页搜索",
        MatrixOperationType.TagSearch => "标签搜索",
        MatrixOperationType.GroupSearch => "小组搜索",
        MatrixOperationType.InterceptFollowerOperation => "粉丝拦截",
        MatrixOperationType.InterceptFollowingOperation => "关注拦截",
        MatrixOperationType.InterceptFriendOperation => "好友拦截",
        MatrixOperationType.InterceptGroupMemberOperation => "小组成员拦截",
        MatrixOperationType.InterceptPostCommentOperation => "帖子评论拦截",
        MatrixOperationType.InterceptPostLikeOperation => "帖子点赞拦截",
        MatrixOperationType.Follow => "关注",
        MatrixOperationType.Like => "点赞",
        MatrixOperationType.Comment => "评论",
        MatrixOperationType.Comment_Success => "评论成功",
        MatrixOperationType.Comment_Failure => "评论失败",
        MatrixOperationType.PersonalLetter => "私信",
        MatrixOperationType.PersonalLetter_Success => "私信成功",
        MatrixOperationType.PersonalLetter_Failure => "私信失败",
        MatrixOperationType.PublishPost => "发布内容",
        _ => type.ToString(),
    };

    /// <summary>
    /// Collecting operations gather data; the others act on the platform (touch) or on the
    /// account itself.
    /// </summary>
    public static bool IsDataCollectOperation(this MatrixOperationType type)
        => type is >= MatrixOperationType.Collect and < MatrixOperationType.Follow;

    public static string ToDisplayText(this RunMode mode) => mode switch
    {
        RunMode.Normal => "常规模式",
        RunMode.Idle => "无人值守",
        RunMode.Safety => "保守运行",
        RunMode.Fast => "高速运行",
        RunMode.Dangerous => "极限运行",
        _ => mode.ToString(),
    };

    public static string ToDisplayText(this MatrixAccountWeightLevel level) => level switch
    {
        MatrixAccountWeightLevel.Unknown => "未设置",
        MatrixAccountWeightLevel.Low => "低权重",
        MatrixAccountWeightLevel.Medium => "中权重",
        MatrixAccountWeightLevel.High => "高权重",
        MatrixAccountWeightLevel.Core => "核心账号",
        MatrixAccountWeightLevel.Trusted => "可信账号",
        MatrixAccountWeightLevel.Verified => "认证账号",
        MatrixAccountWeightLevel.Legacy => "老账号",
        MatrixAccountWeightLevel.Excellent => "优质账号",
        _ => level.ToString(),
    };

    public static string ToShortDisplayText(this MatrixAccountWeightLevel level) => level switch
    {
        MatrixAccountWeightLevel.Unknown => "-",
        MatrixAccountWeightLevel.Low => "低",
        MatrixAccountWeightLevel.Medium => "中",
        MatrixAccountWeightLevel.High => "高",
        MatrixAccountWeightLevel.Core => "核心",
        MatrixAccountWeightLevel.Trusted => "可信",
        MatrixAccountWeightLevel.Verified => "认证",
        MatrixAccountWeightLevel.Legacy => "老号",
        MatrixAccountWeightLevel.Excellent => "优质",
        _ => level.ToString(),
    };

    public static string ToDisplayText(this LockoutReason reason) => reason switch
    {
        LockoutReason.None => "无",
        LockoutReason.NetworkError => "网络无法访问",
        LockoutReason.PlatformServerError => "平台服务器异常",
        LockoutReason.IpRateLimit => "IP 全局限流",
        LockoutReason.RiskSuspected => "触发未知风控信号",
        LockoutReason.AccountSessionExpired => "账号登录状态过期",
        LockoutReason.AccountCookieInvalid => "账号 Cookie 状态异常",
        LockoutReason.CollectRateLimit => "采集操作被限流",
        LockoutReason.TouchRateLimit => "触达操作被限流",
        LockoutReason.TouchViolated => "私信行为或内容违反社区规则",
        LockoutReason.TouchDailyLimit => "触达单日最大上限",
        LockoutReason.OperationRestricted => "操作被平台临时封禁",
        _ => reason.ToString(),
    };

    public static string ToDisplayText(this Flow.RiskSeverity severity) => severity switch
    {
        Flow.RiskSeverity.Low => "低",
        Flow.RiskSeverity.Medium => "中",
        Flow.RiskSeverity.Suspicious => "可疑",
        Flow.RiskSeverity.High => "高",
        Flow.RiskSeverity.Critical => "严重",
        _ => severity.ToString(),
    };
}
