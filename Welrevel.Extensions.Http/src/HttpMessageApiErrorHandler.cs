using Welrevel.Extensions.Exceptions;

namespace Welrevel.Extensions.Http;

/// <summary>
/// 将API错误处理器放入请求选项, 供<see cref="HttpResponseMessageExtensions"/>在响应失败时使用
/// </summary>
public class HttpMessageApiErrorHandler : DelegatingHandler
{
    private static readonly HttpRequestOptionsKey<ApiErrorHandler> ErrorHandlerKey = new("ErrorHandler");

    private readonly ApiErrorHandler _handler;

    public HttpMessageApiErrorHandler(ApiErrorHandler handler)
    {
        _handler = handler;
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        request.Options.Set(ErrorHandlerKey, _handler);
        return base.SendAsync(request, cancellationToken);
    }
}
