namespace Norvilio.Identity;

/// <summary>
/// 配额类型
/// </summary>
public enum AppQuotaType
{
    /// <summary>
    /// 账号限制(0)
    /// </summary>
    AccountLimit = 0,
    /// <summary>
    /// 机器人验证码(1)
    /// </summary>
    Recaptcha = 1,
    /// <summary>
    /// IM 消息(2)
    /// </summary>
    ImPreDay = 2,
    /// <summary>
    /// IM 最大线程数(3)
    /// </summary>
    ImMaxThreads = 3,
    /// <summary>
    /// 数据最大采集数(4)
    /// </summary>
    DataMaxCollect = 4,

    /// <summary>
    /// 设备限制(-1)
    /// </summary>
    DeviceLimit = -1,
    /// <summary>
    /// 发布限制(-2)
    /// </summary>
    PostLimit = -2,
    /// <summary>
    /// 资源下载限制(-3)
    /// </summary>
    ResourceLimit = -3,
    /// <summary>
    /// 浏览器限制(-4)
    /// </summary>
    BrowserLimit = -4,
}
