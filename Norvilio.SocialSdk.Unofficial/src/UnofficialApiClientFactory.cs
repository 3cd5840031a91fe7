using Lantern.AsService;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.SocialSdk.Unofficial.TikTok;
using Norvilio.SocialSdk.Unofficial.X;

namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// Makes a platform's client; TikTok's share the pages of the "tiktok" browser pool.
/// </summary>
public class UnofficialApiClientFactory(IHttpClientFactory httpClientFactory,
    [FromKeyedServices("tiktok")] BrowserSimulatorPool tiktokBrowserPool)
{
    /// <param name="proxy">The proxy address the client's requests go through; null sends them directly.</param>
    public IUnofficialApiClient Create(SocialPlatformId platformId, string? proxy = null)
    {
        UnofficialApiClient client = platformId switch
        {
            SocialPlatformId.TikTok => new TikTokUnofficialApiClient(httpClientFactory, tiktokBrowserPool),
            SocialPlatformId.X => new XUnofficialApiClient(httpClientFactory),
            _ => throw new NotSupportedException($"No unofficial API client for {platformId}."),
        };
        client.Proxy = proxy;
        return client;
    }
}
