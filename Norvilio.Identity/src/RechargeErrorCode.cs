namespace Norvilio.Identity
{
    /// <summary>
    /// 7XXX
    /// </summary>
    public enum RechargeErrorCode : byte
    {
        /// <summary>
        /// 充值码不存在
        /// </summary>
        RechageCodeNotExists = 1,
        /// <summary>
        /// 充值码无效
        /// </summary>
        RechageCodeInvalid = 2,
        /// <summary>
        /// 充值码被使用
        /// </summary>
        RechageCodeBeenUsed = 3,
        /// <summary>
        /// 充值码过期
        /// </summary>
        RechageCodeExpired = 4,
    }
}
