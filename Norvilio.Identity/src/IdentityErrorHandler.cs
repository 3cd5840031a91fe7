/*
 * Turns identity-service API errors into InvalidOperationException carrying a localized message.
 * Handle takes an ApiError and Throw takes a caught exception. Both read the main error code, cast
 * the sub-code to the auth or recharge enum, and route to the matching HandleErrorCode overload,
 * which throws for each listed sub-code. Other main codes, exceptions that are not ApiException,
 * and unlisted sub-codes all fall through. The method then returns normally, and the caller
 * decides what happens next.
 */
using System;
using Norvilio.Identity;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Exceptions;

namespace Norvilio.Identity;

public class IdentityErrorHandler : IApiErrorHandler
{
    /// <summary>
    /// Every key looked up carries the "auth:" prefix, matching the resource name passed to
    /// AddLocalizationResource at registration.
    /// </summary>
    private IStringLocalizer _localizer;


    public IdentityErrorHandler(IStringLocalizer localizer)
    {
        _localizer = localizer;
    }

    public void Handle(ApiError error)
    {
        // A sub-code only has meaning next to its main code, so the same integer is cast to a
        // different enum in each branch.
        if (error.ErrorCode == (int)ApiErrorCode.AuthError)
        {
            HandleErrorCode((AuthErrorCode)error.SubCode);
        }
        else if (error.ErrorCode == (int)ApiErrorCode.RechargeError)
        {
            HandleErrorCode((RechargeErrorCode)error.SubCode);
        }
    }

    public void Throw(Exception ex)
    {
        // Any other exception type is ignored, and the method returns without throwing.
        if (ex is ApiException apiEx)
        {
            if (apiEx.ErrorCode == (int)ApiErrorCode.AuthError)
            {
                HandleErrorCode((AuthErrorCode)apiEx.SubCode);
            }
            else if (apiEx.ErrorCode == (int)ApiErrorCode.RechargeError)
            {
                HandleErrorCode((RechargeErrorCode)apiEx.SubCode);
            }
        }
    }

    /// <summary>
    /// Maps each listed auth sub-code to a localized message key. Any value not listed leaves the
    /// switch and returns, including an integer from the server with no enum member.
    /// </summary>
    private void HandleErrorCode(AuthErrorCode errorCode)
    {
        switch (errorCode)
        {
            case AuthErrorCode.UserNameMissing:
                throw new InvalidOperationException(_localizer[$"auth:error.username.miss"]);
            case AuthErrorCode.UserNameExists:
                throw new InvalidOperationException(_localizer[$"auth:error.username.exists"]);
            case AuthErrorCode.UserNameInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.username.invalid"]);
            case AuthErrorCode.PasswordMissing:
                throw new InvalidOperationException(_localizer[$"auth:error.password.miss"]);
            case AuthErrorCode.PasswordInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.password.invalid"]);
            case AuthErrorCode.AccountLockout:
                throw new InvalidOperationException(_localizer[$"auth:error.account.lockout"]);
            case AuthErrorCode.UserNameOrPasswordWrong:
                throw new InvalidOperationException(_localizer[$"auth:error.password.wrong"]);
            case AuthErrorCode.VerificationCodeMissing:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.miss"]);
            case AuthErrorCode.VerificationCodeInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.invalid"]);
            case AuthErrorCode.VerificationCodeWrong:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.wrong"]);
            case AuthErrorCode.EmailAddressInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.email.invaild"]);
            case AuthErrorCode.EmailAddressExists:
                throw new InvalidOperationException(_localizer[$"auth:error.email.exists"]);
            case AuthErrorCode.PhoneNumberInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.phone.invaild"]);
            case AuthErrorCode.PhoneNumberExists:
                throw new InvalidOperationException(_localizer[$"auth:error.phone.exists"]);
            case AuthErrorCode.ClientIdInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.client.invalid"]);
            case AuthErrorCode.DeviceIdInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.device.invalid"]);
            case AuthErrorCode.DeviceBindingRestriction:
                throw new InvalidOperationException(_localizer[$"auth:error.device.restriction"]);
        }
    }


    /// <summary>
    /// Invalid and non-existent recharge codes share one message, while used and expired codes each
    /// get their own. Any other value returns without throwing.
    /// </summary>
    private void HandleErrorCode(RechargeErrorCode errorCode)
    {
        switch (errorCode)
        {
            case RechargeErrorCode.RechageCodeInvalid:
            case RechargeErrorCode.RechageCodeNotExists:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.invalid"]);
            case RechargeErrorCode.RechageCodeBeenUsed:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.used"]);
            case RechargeErrorCode.RechageCodeExpired:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.expired"]);
        }
    }
}
