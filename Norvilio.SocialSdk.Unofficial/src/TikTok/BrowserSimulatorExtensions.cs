using System.Text.Json;
using Lantern.AsService;

namespace Norvilio.SocialSdk.Unofficial.TikTok;

internal static class BrowserSimulatorExtensions
{
    public static Task<string?> CallWindowFetchAsync(this BrowserSimulator simulator, Uri url, CancellationToken cancellationToken)
    {
        return CallWindowFetchAsync(simulator, url, 3, 500, cancellationToken);
    }
    
    /// <summary>
    /// 模拟浏览器环境下调用 window 上的 fetch 方法以发起 http 请求
    /// </summary>
    /// <param name="simulator"></param>
    /// <param name="url"></param>
    /// <param name="retry">重试次数</param>
    /// <param name="retryIntervalMillseconds">重试时间间隔</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public static async Task<string?> CallWindowFetchAsync(this BrowserSimulator simulator, Uri url, int retry, int retryIntervalMillseconds, CancellationToken cancellationToken)
    {
        var path = url.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Path, UriFormat.Unescaped);
        string? result = null;
        for (var i = 0; i < retry; i++)
        {
            WebViewHttpResponse response;
            try
            {
                response = await simulator.RunAndWaitForResponseAsync(() => simulator.EvaluatePromiseAsync(
                            $"() => await window.fetch.call(null, {JsonSerializer.Serialize(url.OriginalString)},{{ credentials: \"include\",method:\"GET\", headers:{{}} }})", cancellationToken),
                        r => r.Request.Url.StartsWith(path, StringComparison.OrdinalIgnoreCase),
                        new WaitForResponseOptions
                        {
                            LoadContent = true,
                            CancellationToken = cancellationToken
                        })
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                if (i == retry - 1)
                {
                    break;
                }
                else
                {
                    await Task.Delay(retryIntervalMillseconds, cancellationToken);
                    continue;
                }
            }
            if (response.Body is null)
            {
                if (i == retry - 1)
                {
                    break;
                }
                else
                {
                    await Task.Delay(retryIntervalMillseconds, cancellationToken);
                    continue;
                }
            }

            using var reader = new StreamReader(response.Body);
            result = await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(result))
            {
                if (i == retry - 1)
                {
                    break;
                }
                else
                {
                    await Task.Delay(retryIntervalMillseconds, cancellationToken);
                    continue;
                }
            }

            break;
        }

        return result;
    }
}
