/*
 * Validates email addresses, mainland China mobile numbers, passwords and six-digit codes with
 * patterns that serve both as public constants for validation attributes and as source-generated
 * Regex instances. Each Check method returns false for null or blank input, trims surrounding
 * whitespace, then tests the matching generated regex; whitespace-only codes fail because they
 * trim to an empty string.
 */
using System.Text.RegularExpressions;

namespace Norvilio.Identity
{
    public partial class AuthRegex
    {
        public const string EmailOrChinaPhoneNumber = @"(^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$)|(^(\+86)?1[3456789]\d{9}$)";
        public const string Email = @"^([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+$";
        /// <summary>
        /// An optional +86, then 11 digits starting with 1 and a second digit from 3 to 9:
        /// 13812345678 passes, 12812345678 fails.
        /// </summary>
        public const string ChinaPhoneNumber = @"^(\+86)?1[3456789]\d{9}$";
        public const string VerificationCode = @"^\d{6}$";
        /// <summary>
        /// 6-16个字符，至少包含一个字母和一个数字
        /// </summary>
        public const string Password = @"^(?=.*\d)(?=.*[a-zA-Z]).{6,16}$";

        /// <summary>
        /// These messages are reused as ErrorMessage in the request models' validation attributes.
        /// </summary>
        public const string ErrorForEmailOrChinaPhoneNumber = @"无效的电子邮箱或手机号码(中国大陆)";
        public const string ErrorForPassword = @"密码需要6-16位，包含字母和数字";
        public const string ErrorForVerificationCode = @"请输入6位数字验证码";

        public static bool CheckEmailOrChinaPhoneNumber(string emailOrphoneNumber)
        {
            if (string.IsNullOrWhiteSpace(emailOrphoneNumber))
            {
                return false;
            }
            emailOrphoneNumber = emailOrphoneNumber.Trim();
            return EmailOrChinaPhoneNumberRegex().IsMatch(emailOrphoneNumber);
        }
        public static bool CheckEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            email = email.Trim();
            return EmailRegex().IsMatch(email);
        }
        public static bool CheckChinaPhoneNumber(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return false;
            }
            phoneNumber = phoneNumber.Trim();
            return ChinaPhoneNumberRegex().IsMatch(phoneNumber);
        }
        public static bool CheckPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return false;
            }
            password = password.Trim();
            return PasswordRegex().IsMatch(password);
        }
        public static bool CheckVerificationCode(string verificationCode)
        {
            if (string.IsNullOrEmpty(verificationCode))
            {
                return false;
            }
            verificationCode = verificationCode.Trim();
            return VerificationCodeRegex().IsMatch(verificationCode);
        }

        /// <summary>
        /// The source generator supplies these partial method bodies from the pattern constants
        /// above, which is why the patterns must stay compile-time constants.
        /// </summary>
        [GeneratedRegex(VerificationCode)]
        private static partial Regex VerificationCodeRegex();
        [GeneratedRegex(EmailOrChinaPhoneNumber)]
        private static partial Regex EmailOrChinaPhoneNumberRegex();
        [GeneratedRegex(Password)]
        private static partial Regex PasswordRegex();
        [GeneratedRegex(Email)]
        private static partial Regex EmailRegex();
        [GeneratedRegex(ChinaPhoneNumber)]
        private static partial Regex ChinaPhoneNumberRegex();
    }
}
