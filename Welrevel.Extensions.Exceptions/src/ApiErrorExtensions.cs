using System.Diagnostics.CodeAnalysis;

namespace Welrevel.Extensions.Exceptions;

/// <summary>
/// <see cref="ApiError"/> 的全局扩展方法，用于将错误转换为异常并抛出。
/// </summary>
public static class ApiErrorExtensions
{
    /// <summary>
    /// 将 <see cref="ApiError"/> 转换为 <see cref="ApiException"/> 并抛出。
    /// </summary>
    /// <param name="error">错误信息。</param>
    /// <exception cref="ApiException">始终抛出，包含错误码、子错误码和错误描述。</exception>
    [DoesNotReturn]
    public static void Throw(this ApiError error)
    {
        if (error == null)
        {
            ApiException.ThrowUnknownError((Exception?)null);
            return;
        }

        throw new ApiException(error.ErrorCode, error.SubCode, error.ErrorDescription);
    }
}
