/*
 * Lets callers get an HttpClient routed through a proxy chosen per call by encoding the proxy
 * address, user name and a password id into the client name. AddHttpClientProxyFactory registers a
 * handler action for every named client, which decodes such names through TryGetWebProxy and sets
 * the proxy on the primary handler. CreateClient builds the name. Passwords are kept out of the
 * name: they are stored in two static maps, and only a random id goes into the name.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;

namespace Welrevel.Extensions.Http;

/// <summary>
/// HTTP客户端工厂代理扩展
/// </summary>
public static class HttpClientProxyFactoryExtensions
{
    /// <summary>
    /// Maps each password to its id, and the next map goes from id back to password. Both are
    /// process-wide and this class only adds entries, so a password keeps one id once it is stored.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> s_passwordIds = new();
    private static readonly ConcurrentDictionary<string, string> s_passwords = new();
    /// <summary>
    /// 添加可自定义代理地址的HttpClientFactory
    /// </summary>
    public static IServiceCollection AddHttpClientProxyFactory(this IServiceCollection services, Action<HttpMessageHandler>? configureHandler = null)
    {
        services.AddHttpClient();
        services.PostConfigureAll<HttpClientFactoryOptions>(options =>
        {
            options.HttpMessageHandlerBuilderActions.Add(builder =>
            {
                // Names that do not start with "::\n" leave the handler untouched and also skip
                // configureHandler.
                if (!TryGetWebProxy(builder.Name, out var proxy))
                {
                    return;
                }

                // .NET 5+ : SocketsHttpHandler
                if (builder.PrimaryHandler is SocketsHttpHandler socketsHandler)
                {
                    socketsHandler.UseProxy = true;
                    socketsHandler.Proxy = proxy;
                }
                // .NET 5+ / Mono : HttpClientHandler
                else if (builder.PrimaryHandler is HttpClientHandler httpClientHandler)
                {
                    httpClientHandler.UseProxy = true;
                    httpClientHandler.Proxy = proxy;
                }
                // Runs for both handler types above, and also for any other handler type, even
                // though no proxy was set on it.
                configureHandler?.Invoke(builder.PrimaryHandler);
            });
        });
        return services;
    }

    /// <summary>
    /// 创建HttpClient
    /// </summary>
    /// <param name="factory"></param>
    /// <param name="address">代理地址</param>
    /// <param name="username"></param>
    /// <param name="password"></param>
    public static HttpClient CreateClient(this IHttpClientFactory factory, string address, string? username = null, string? password = null)
    {
        var passwordId = password is null ? null : s_passwordIds.GetOrAdd(password, p =>
        {
            var id = Guid.NewGuid().ToString("N");
            s_passwords[id] = p;
            return id;
        });
        return factory.CreateClient($"::\n{address}\n{username}\n{passwordId}");
    }

    // 解析 WebProxy
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    static bool TryGetWebProxy(string clientName, out WebProxy? proxy)
    {
        if (clientName is null || !clientName.StartsWith("::\n"))
        {
            proxy = default;
            return false;
        }
        try
        {
            var parts = clientName.Split("\n");
            if (parts.Length < 2 || parts[0] != "::")
            {
                proxy = default;
                return false;
            }
            if (parts.Length == 2)
            {
                proxy = new WebProxy
                {
                    Address = new Uri(parts[1])
                };
                return true;
            }
            else if (parts.Length == 4)
            {
                proxy = new WebProxy
                {
                    Address = new Uri(parts[1]),
                    Credentials = new NetworkCredential(parts[2], s_passwords.TryGetValue(parts[3], out var storedPassword) ? storedPassword : parts[3])
                };
                return true;
            }
            proxy = default;
            return false;
        }
        catch (Exception ex)
        {
            proxy = default;
            // An address that new Uri rejects surfaces as an ArgumentException from the handler
            // builder, which runs when the client is created.
            throw new ArgumentException("Invalid proxy address.", nameof(clientName), ex);
        }
    }
}
