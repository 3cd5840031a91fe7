using System.Net.Http.Json;

using Welrevel.Extensions.Exceptions;

namespace Welrevel.Extensions.Http;

public static class HttpResponseMessageExtensions
{
    /// <summary>
    /// 获取API错误处理器
    /// </summary>
    private static ApiErrorHandler? GetApiErrorHandler(this HttpResponseMessage response)
    {
        return response.RequestMessage?.Options.GetValueOrDefault("ErrorHandler") as ApiErrorHandler;
    }
}
