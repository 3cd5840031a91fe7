using Microsoft.Extensions.DependencyInjection;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.SocialSdk.Unofficial.TikTok;
using Welrevel.Results;

namespace Norvilio.MatrixFramework.Flow;

// The search step on each platform: the virtual network's generated users, or TikTok's user search
// through its web API client (with the account's cookies when it has some).
public sealed partial class AutoflowRunTask
{
    private IAsyncEnumerator<Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError>>? _search;

    /// <summary>
    /// The users of the term's page (0 starts the term); an empty list ends the term.
    /// </summary>
    private async Task<List<UnofficialUserInfo>> PlatformSearchAsync(MatrixAccount account, string term, int page)
    {
        if (Flow.PlatformId == SocialPlatformId.Virtual)
            return [.. VirtualSocialNetwork.Search(term, page)];
        if (Flow.PlatformId != SocialPlatformId.TikTok)
            throw new NotSupportedException($"{Flow.Platform.Name} 的搜索暂不支持");
        if (page == 0)
        {
            if (_search != null)
                await _search.DisposeAsync();
            var client = (TikTokUnofficialApiClient)Services.GetRequiredService<UnofficialApiClientFactory>().Create(Flow.PlatformId, account.Browser?.Proxy is { } proxy ? account.State.ProxyCore.GetProxyServer(proxy) : null);
            if (await account.GetCookiesAsStringAsync(Cancellation) is { Length: > 0 } cookie)
                client.SetCookie(cookie);
            _search = client.SearchAsync(new UnofficialApiSearchOptions { SearchTerm = term }, Cancellation).GetAsyncEnumerator(Cancellation);
        }
        if (_search == null || !await _search.MoveNextAsync())
            return [];
        var result = _search.Current;
        if (!result.IsOk)
            throw new InvalidOperationException($"{Flow.Platform.Name} 搜索失败: {result.Error.Message}");
        return [.. result.Value.Items.Select(x => x.User).Where(x => x != null).DistinctBy(x => x.Id)];
    }
}
