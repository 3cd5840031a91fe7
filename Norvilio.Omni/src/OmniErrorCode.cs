namespace Norvilio.Omni;

public enum OmniErrorCode : byte
{
    /// <summary>
    /// 未授权
    /// </summary>
    Unauthorized = 1,

    /// <summary>
    /// 账户不可用
    /// </summary>
    AccountUnavailabled,

    /// <summary>
    /// 渠道数量超过平台限制
    /// </summary>
    AccountPrePlatformLimit,

    /// <summary>
    /// 投稿量超过每日限制
    /// </summary>
    PostDailyLimit,

    /// <summary>
    /// 投稿读取超过每日限制
    /// </summary>
    PostFetchLimit,
}
