/*
 * Adds an error-handling message handler to one named client, together with its localization
 * resource.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using Welrevel.Extensions.Localization;

namespace Welrevel.Extensions.Http;

/// <summary>
/// HTTP客户端扩展
/// </summary>
public static class IHttpClientBuilderExtensions
{
    /// <summary>
    /// 添加API错误处理器
    /// </summary>
    /// <remarks>
    /// - 响应失败状态时抛出HttpRequestException异常, 或者使用<see langword="await"/> <c>EnsureResponseSuccessStatusCode</c>方法
    /// </remarks>
    public static IHttpClientBuilder AddApiErrorHandler(this IHttpClientBuilder builder)
    {
        builder.Services.AddLocalizationResource("http", "Localization.http", typeof(HttpResponseMessageExtensions).Assembly.GetName().Name!);
        // TryAdd keeps a single registration when several clients call this. It is transient
        // because the factory needs a fresh handler instance for each pipeline.
        builder.Services.TryAddTransient<HttpMessageApiErrorHandler>();
        return builder.AddHttpMessageHandler<HttpMessageApiErrorHandler>();
    }

}
