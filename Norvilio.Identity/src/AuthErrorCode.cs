/*
 * Enumerates authentication failure reasons as byte codes numbered 1 through 23 without gaps,
 * covering account state, user name, password, verification code, email, phone, client, device,
 * ticket and balance errors.
 */
namespace Norvilio.Identity
{
    /// <summary>
    /// 错误代码（1XXX）
    /// </summary>
    public enum AuthErrorCode : byte
    {
        /// <summary>
        /// No member has the value 0, so a default AuthErrorCode matches none of the named codes.
        /// </summary>
        SomethingWentWrong = 1,

        NotSupportGrant = 2,

        AccountNotExists = 3,

        AccountLockout = 4,

        UserNameMissing = 5,

        UserNameInvalid = 6,

        UserNameExists = 7,

        PasswordMissing = 8,

        PasswordInvalid = 9,

        UserNameOrPasswordWrong = 10,

        VerificationCodeMissing = 11,

        VerificationCodeInvalid = 12,

        VerificationCodeWrong = 13,

        EmailAddressInvalid = 14,

        EmailAddressExists = 15,

        PhoneNumberInvalid = 16,

        PhoneNumberExists = 17,

        ClientIdInvalid = 18,

        DeviceIdInvalid = 19,

        DeviceBindingRestriction = 20,

        TicketExpired = 21,

        TicketInvalid = 22,

        InsufficientBalance = 23,
    }
}
