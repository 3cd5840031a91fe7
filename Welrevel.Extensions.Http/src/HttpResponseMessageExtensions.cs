/*
 * Turns failed HTTP responses into API errors and reads JSON results. EnsureApiSuccessAsync parses
 * the error body as ApiError, lets an optional handler stored in the request options see it, then
 * calls its Throw. The read methods run that check first.
 */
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
        // Returns null when there is no request message, or when its options hold no
        // ApiErrorHandler under "ErrorHandler".
        return response.RequestMessage?.Options.GetValueOrDefault("ErrorHandler") as ApiErrorHandler;
    }

    /// <summary>
    /// 确保响应成功, 否则读取服务端返回的<see cref="ApiError"/>并交给API错误处理器抛出
    /// </summary>
    public static async Task EnsureApiSuccessAsync(this HttpResponseMessage response, CancellationToken cancellationToken = default)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        ApiError? error = null;
        try
        {
            // A non-JSON or unsupported body leaves error null instead of failing here.
            error = await response.Content.ReadFromJsonAsync<ApiError>(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException or NotSupportedException)
        {
        }

        if (error is null)
        {
            // The status is already known to be unsuccessful, so this throws HttpRequestException,
            // and the lines below only ever see a non-null error.
            response.EnsureSuccessStatusCode();
        }

        response.GetApiErrorHandler()?.Handle(error!);
        error!.Throw();
    }

    /// <summary>
    /// 读取API结果, 失败时抛出<see cref="ApiException"/>
    /// </summary>
    public static async Task<T?> ReadFromApiResultAsync<T>(this HttpResponseMessage response, CancellationToken cancellationToken = default)
    {
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
        // A missing Content-Length, as with chunked bodies, is null rather than 0, so such a
        // response still goes to the JSON reader.
        if (response.StatusCode == System.Net.HttpStatusCode.NoContent || response.Content.Headers.ContentLength == 0)
        {
            return default;
        }
        return await response.Content.ReadFromJsonAsync<T>(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// 读取不为空的API结果, 失败或结果为空时抛出<see cref="ApiException"/>
    /// </summary>
    public static async Task<T> ReadFromApiNotNullResultAsync<T>(this HttpResponseMessage response, CancellationToken cancellationToken = default)
    {
        return await response.ReadFromApiResultAsync<T>(cancellationToken).ConfigureAwait(false)
            ?? throw new ApiException((int)ApiErrorCode.ResponseError, "Empty response");
    }
}
