/*
 * Turns operation errors into ApiExceptions that keep the same codes but carry localized messages
 * from the "op" resource. Handle checks the sub-code and throws. If the error is not an operation
 * error, or its sub-code has no branch here (for example ServerCancelled or OperationTimeout), it
 * returns without throwing. A caller such as ApiErrorHandler then handles the error in some other
 * way.
 */
using Microsoft.Extensions.Localization;

namespace Welrevel.Extensions.Exceptions;

internal class ApiOpErrorHandler : IApiErrorHandler
{
    private IStringLocalizer localizer;
    public ApiOpErrorHandler(IStringLocalizer localizer)
    {
        this.localizer = localizer;
    }

    public void Handle(ApiError error)
    {
        // When this returns, the error is left for the remaining handlers and the final throw.
        if (error.ErrorCode != (int)ApiErrorCode.OperationError)
        {
            return;
        }

        if (error.SubCode == OperationErrorCodes.ParameterInvalid)
        {
            if (string.IsNullOrWhiteSpace(error.ErrorDescription))
            {
                throw new ApiException(error, localizer.GetString("op:error.parameters.invalid"));
            }
            else
            {
                // The description is given to the localizer as a format argument, so the resource
                // string decides where the parameter name appears.
                throw new ApiException(error, localizer.GetString("op:error.parameters.invalid--name", error.ErrorDescription));
            }
        }
        else if (error.SubCode == OperationErrorCodes.AccessDenied)
        {
            throw new ApiException(error, localizer["op:error.access_denied"]);
        }
        else if (error.SubCode == OperationErrorCodes.ExternalServiceError)
        {
            throw new ApiException(error, localizer.GetString("op:error.external.service"));
        }
        else if (error.SubCode == OperationErrorCodes.FeatureNotSupported)
        {
            if (string.IsNullOrWhiteSpace(error.ErrorDescription))
            {
                throw new ApiException(error, localizer.GetString("op:error.not_supported"));
            }
            else
            {
                // The description is added after the text in parentheses. For example, a
                // description of "export" gives "<localized not-supported text> (export)".
                throw new ApiException(error, $"{localizer.GetString("op:error.not_supported")} ({error.ErrorDescription})");
            }
        }
        else if (error.SubCode == OperationErrorCodes.OperationFailed)
        {
            if (string.IsNullOrWhiteSpace(error.ErrorDescription))
            {
                throw new ApiException(error, localizer.GetString("op:error.failed"));
            }
            else
            {
                // Here the description is added after a single space, with no parentheses.
                throw new ApiException(error, $"{localizer.GetString("op:error.failed")} {error.ErrorDescription}");
            }
        }
        else if (error.SubCode == OperationErrorCodes.ObjectNotFound)
        {
            if (string.IsNullOrWhiteSpace(error.ErrorDescription))
            {
                throw new ApiException(error, localizer.GetString("op:error.not_found"));
            }
            else
            {
                throw new ApiException(error, $"{localizer.GetString("op:error.not_found")} {error.ErrorDescription}");
            }
        }
    }
}
