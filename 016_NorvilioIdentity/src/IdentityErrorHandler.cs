using System;
using Norvilio.Identity;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Exceptions;
using ErrorCode = Welrevel.Extensions.Exceptions.ErrorCode;

namespace Norvilio.Identity;

public class IdentityErrorHandler : IApiErrorHandler
{
    private IStringLocalizer _localizer;


    public IdentityErrorHandler(IStringLocalizer localizer)
    {
        _localizer = localizer;
    }

    public void Handle(ApiError error)
    {
        if (error.ErrorCode == ErrorCode.Identity)
        {
            HandleErrorCode((AuthErrorCode)error.SubCode);
        }
        else if (error.ErrorCode == ErrorCode.Recharge)
        {
            HandleErrorCode((RechargeErrorCode)error.SubCode);
        }
    }

    public void Throw(Exception ex)
    {
        if (ex is ApiException apiEx)
        {
            if (apiEx.ErrorCode == ErrorCode.Identity)
            {
                HandleErrorCode((AuthErrorCode)apiEx.SubCode);
            }
            else if (apiEx.ErrorCode == ErrorCode.Recharge)
            {
                HandleErrorCode((RechargeErrorCode)apiEx.SubCode);
            }
        }
    }

    private void HandleErrorCode(AuthErrorCode errorCode)
    {
        switch (errorCode)
        {
            case AuthErrorCode.UsernameWrong:
                throw new InvalidOperationException(_localizer[$"auth:error.username.miss"]);
            case AuthErrorCode.UsernameExists:
                throw new InvalidOperationException(_localizer[$"auth:error.username.exists"]);
            case AuthErrorCode.UsernameInvalid:
                throw new InvalidOperationException(_localizer[$"auth:error.username.invalid"]);
            case AuthErrorCode.PasswordMiss:
                throw new InvalidOperationException(_localizer[$"auth:error.password.miss"]);
            case AuthErrorCode.PasswordTooShort:
                throw new InvalidOperationException(_localizer[$"auth:error.password.invalid"]);
            case AuthErrorCode.AccountLockout:
                throw new InvalidOperationException(_localizer[$"auth:error.account.lockout"]);
            case AuthErrorCode.PasswordError:
            case AuthErrorCode.WrongPassword:
                throw new InvalidOperationException(_localizer[$"auth:error.password.wrong"]);
            case AuthErrorCode.VCodeMiss:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.miss"]);
            case AuthErrorCode.VCodeWrong:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.invalid"]);
            case AuthErrorCode.WrongVCode:
                throw new InvalidOperationException(_localizer[$"auth:error.vcode.wrong"]);
            case AuthErrorCode.InvalidMailboxFormat:
                throw new InvalidOperationException(_localizer[$"auth:error.email.invaild"]);
            case AuthErrorCode.DuplicateMailbox:
                throw new InvalidOperationException(_localizer[$"auth:error.email.exists"]);
            case AuthErrorCode.InvalidCellphoneFormat:
                throw new InvalidOperationException(_localizer[$"auth:error.phone.invaild"]);
            case AuthErrorCode.DuplicateCellphone:
                throw new InvalidOperationException(_localizer[$"auth:error.phone.exists"]);
            case AuthErrorCode.InvalidClient:
                throw new InvalidOperationException(_localizer[$"auth:error.client.invalid"]);
            case AuthErrorCode.DeviceNotExists:
                throw new InvalidOperationException(_localizer[$"auth:error.device.invalid"]);
            case AuthErrorCode.DeviceRestriction:
                throw new InvalidOperationException(_localizer[$"auth:error.device.restriction"]);
        }
    }


    private void HandleErrorCode(RechargeErrorCode errorCode)
    {
        switch (errorCode)
        {
            case RechargeErrorCode.InvalidCode:
            case RechargeErrorCode.NotFound:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.invalid"]);
            case RechargeErrorCode.Used:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.used"]);
            case RechargeErrorCode.Expired:
                throw new InvalidOperationException(_localizer[$"auth:error.recharge.expired"]);
        }
    }
}
