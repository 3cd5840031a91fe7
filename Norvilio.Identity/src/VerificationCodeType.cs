/*
 * The three purposes a verification code can serve, numbered implicitly 0, 1 and 2.
 */
namespace Norvilio.Identity;

public enum VerificationCodeType
{
    SignIn,
    SignUp,
    ResetPassword
}
