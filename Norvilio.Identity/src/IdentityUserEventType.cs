namespace Norvilio.Identity
{
    /// <summary>
    /// 2XXX
    /// </summary>
    public enum IdentityUserEventType
    {
        /// <summary>
        /// 锁定
        /// </summary>
        Lockout = 0,
        /// <summary>
        /// 设备失效
        /// </summary>
        DeviceInvalid = 1,
        /// <summary>
        /// 订阅过期
        /// </summary>
        SubscriptionExpired = 2,
        /// <summary>
        /// 账号已在别处登录
        /// </summary>
        AccountAlreadyLoggedInElsewhere = 3,
    }
}
