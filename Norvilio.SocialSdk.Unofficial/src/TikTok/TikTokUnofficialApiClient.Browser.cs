using System.Runtime.CompilerServices;
using System.Text.Json;
using Lantern.AsService;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial.TikTok;

/// <summary>
/// The browser side: TikTok's web API is called by the page of a rented browser, so the requests
/// carry the page's cookies and signatures.
/// </summary>
internal partial class TikTokUnofficialApiClient
{
    private const string TikTokOrigin = "https://www.tiktok.com";

    private readonly BrowserSimulatorPool _browserPool;

    public TikTokUnofficialApiClient(IHttpClientFactory httpClientFactory, BrowserSimulatorPool browserPool) : base(httpClientFactory)
    {
        _browserPool = browserPool;
    }

    /// <summary>
    /// A page of the pool, on TikTok's site (window.fetch sends that site's cookies).
    /// </summary>
    private async Task<Result<BrowserSimulator, UnofficialApiError>> RentBrowserAsync(CancellationToken cancellationToken)
    {
        var browser = await _browserPool.RentAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (await browser.EvaluateAsync<string?>("location.origin").ConfigureAwait(false) != TikTokOrigin)
            {
                await browser.NavigateAsync(TikTokOrigin, cancellationToken).ConfigureAwait(false);
            }
        }
        catch
        {
            ReturnBrowser(browser);
            throw;
        }

        return browser;
    }

    private void ReturnBrowser(BrowserSimulator browser) => _browserPool.Return(browser);

    /// <summary>
    /// Pages through a user's list (scene "21" or "67"). An empty reply is taken as rate limiting;
    /// a reply without users or with a failed status ends the list.
    /// </summary>
    private static async IAsyncEnumerable<Result<CursorResult<UnofficialUserInfo>, UnofficialApiError>> EnumerateUserListAsync(
        BrowserSimulator browser, string secUid, string scene, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        long minCursor = 0;
        while (!cancellationToken.IsCancellationRequested)
        {
            var response = await browser.CallWindowFetchAsync(new Uri(
                    $"{TikTokOrigin}/api/user/list/?secUid={Uri.EscapeDataString(secUid)}&scene={scene}&count=30&maxCursor=0&minCursor={minCursor}"),
                cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(response))
            {
                yield return new UnofficialApiError(UnofficialApiErrorCode.OperationRateLimit);
                yield break;
            }

            var page = JsonSerializer.Deserialize<UserListResult>(response, SerializerOptions);
            if (page?.userList is null || page.statusCode != 0)
            {
                yield break;
            }

            List<UnofficialUserInfo> users = [];
            foreach (var item in page.userList)
            {
                if (item.user is not null && long.TryParse(item.user.Id, out var userId))
                {
                    users.Add(new UnofficialUserInfo
                    {
                        Id = userId,
                        SecureId = item.user.SecUid,
                        AvatarUrl = item.user.AvatarThumb,
                        Username = item.user.UniqueId,
                        Name = item.user.NickName,
                        Bio = item.user.Signature,
                        IsPrivate = item.user.PrivateAccount,
                        IsVerified = item.user.Verified,
                        IsSeller = item.user.TtSeller,
                        LikeCount = item.stats?.HeartCount,
                        PostCount = item.stats?.VideoCount,
                        FriendCount = item.stats?.FriendCount,
                        FollowingCount = item.stats?.FollowingCount,
                        FollowerCount = item.stats?.FollowerCount
                    });
                }
            }

            // Without a cursor there is no next page to ask for.
            var hasMore = page.hasMore && page.minCursor is not null;
            yield return new CursorResult<UnofficialUserInfo>(users, hasMore);
            if (!hasMore)
            {
                yield break;
            }

            minCursor = page.minCursor!.Value;
        }
    }

    private class UserListResult
    {
        public int statusCode { get; set; }

        public bool hasMore { get; set; }

        public long? minCursor { get; set; }

        public List<UserListItem>? userList { get; set; }
    }

    private class UserListItem
    {
        public UserDto? user { get; set; }

        public UserStatsDto? stats { get; set; }
    }
}
