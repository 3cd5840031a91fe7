/*
 * Defines the exception that carries a numeric error code and sub-code next to its message, and
 * converts it back to an ApiError. The static helpers raise ApiException for the unknown-error
 * case or an operation-error code with a specific sub-code. The message they pass becomes
 * ErrorDescription when the exception is turned into an ApiError. ApiOpErrorHandler then reads
 * that description to build its localized text.
 */
using System.Diagnostics.CodeAnalysis;

namespace Welrevel.Extensions.Exceptions;

public class ApiException : Exception
{
    public ApiException(int errorCode, int subCode, string? message = null, Exception? innerException = null) : base(message, innerException)
    {
        ErrorCode = errorCode;
        SubCode = subCode;
    }

    /// <summary>
    /// The sub-code defaults to 0 here.
    /// </summary>
    public ApiException(int errorCode, string? message = null, Exception? innerException = null) : this(errorCode, 0, message, innerException)
    {
    }

    /// <summary>
    /// An explicit message replaces the error's description, and the error's codes are kept. This
    /// is how ApiOpErrorHandler swaps in localized text.
    /// </summary>
    public ApiException(ApiError error, string? message = null) : this(error.ErrorCode, error.SubCode, message ?? error.ErrorDescription)
    {
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrorCode { get; }

    /// <summary>
    /// 子错误码
    /// </summary>
    public int SubCode { get; }

    /// <summary>
    /// Message is Exception.Message, so when no message was given, the default exception text goes
    /// into the description instead of null.
    /// </summary>
    public ApiError ToApiResult()
    {
        return new ApiError(ErrorCode, SubCode, Message);
    }

    /// <summary>
    /// 未知错误
    /// </summary>
    [DoesNotReturn]
    public static void ThrowUnknownError(Exception? exception = null)
    {
        // With no exception the message and inner exception are both null.
        throw new ApiException((int)ApiErrorCode.UnknownError, exception?.Message, exception);
    }

    /// <summary>
    /// 未知错误
    /// </summary>
    [DoesNotReturn]
    public static void ThrowUnknownError(string error, Exception? innerException = null)
    {
        throw new ApiException((int)ApiErrorCode.UnknownError, error, innerException);
    }

    /// <summary>
    /// 操作参数无效
    /// </summary>
    /// <param name="parameterName">参数名</param>
    [DoesNotReturn]
    public static void ThrowOpParameterInvalid(string? parameterName = null, Exception? innerException = null)
    {
        // The parameter name travels as the message, and ApiOpErrorHandler later formats it into
        // its localized text.
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.ParameterInvalid, parameterName, innerException);
    }

    /// <summary>
    /// 后台服务出错
    /// </summary>
    [DoesNotReturn]
    public static void ThrowOpExternalServiceError(Exception? innerException = null)
    {
        // This is passed only an inner exception, so no message is set.
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.ExternalServiceError, innerException: innerException);
    }

    /// <summary>
    /// 功能未实现
    /// </summary>
    /// <param name="feature">功能名</param>
    [DoesNotReturn]
    public static void ThrowOpNotSupported(string? feature = null)
    {
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.FeatureNotSupported, feature);
    }

    /// <summary>
    /// 操作失败
    /// </summary>
    [DoesNotReturn]
    public static void ThrowOpFailed(string? message = null)
    {
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.OperationFailed, message);
    }

    /// <summary>
    /// 权限不足
    /// </summary>
    [DoesNotReturn]
    public static void ThrowOpAccessDenied(string? message = null)
    {
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.AccessDenied, message);
    }

    /// <summary>
    /// 数据未找到
    /// </summary>
    [DoesNotReturn]
    public static void ThrowOpObjectNotFound(string? message = null)
    {
        throw new ApiException((int)ApiErrorCode.OperationError, OperationErrorCodes.ObjectNotFound, message);
    }
}
