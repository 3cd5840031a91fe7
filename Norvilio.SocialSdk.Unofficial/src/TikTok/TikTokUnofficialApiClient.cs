/*
 * Streams a TikTok user's followings or friends as paged results. Each call rents a browser,
 * passes it to the shared user-list enumerator with a list code, and hands the browser back once
 * enumeration ends. A failed rental comes out as a single error item, not an exception.
 */
using Norvilio.SocialSdk.Models;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.SocialSdk.Unofficial.Models;
using Lantern.AsService;
using Welrevel.Results;
using System.Runtime.CompilerServices;

namespace Norvilio.SocialSdk.Unofficial.TikTok;

internal partial class TikTokUnofficialApiClient : UnofficialApiClient
{
    public async IAsyncEnumerable<Result<CursorResult<UnofficialUserInfo>, UnofficialApiError>> GetUserFollowingsAsync(UnofficialUserIdentifier identifier, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // In an async iterator this check runs on the first move-next, not at call time, and
        // before any browser is rented.
        ArgumentException.ThrowIfNullOrWhiteSpace(identifier.SecureId, "SecureId");

        var b = await RentBrowserAsync(cancellationToken);
        if (!b.IsOk)
        {
            // A failed rental ends the sequence after one error item, and nothing is returned
            // because no browser was obtained.
            yield return (Result<CursorResult<UnofficialUserInfo>, UnofficialApiError>)b.Error;
            yield break;
        }

        var browser = b.Value;
        try
        {
            await foreach (var item in EnumerateUserListAsync(browser, identifier.SecureId, "67", cancellationToken))
            {
                yield return item;
            }
        }
        finally
        {
            // Runs on normal completion, on an exception, or when the caller disposes the
            // enumerator early, so a partial read still returns the browser.
            ReturnBrowser(browser);
        }
    }

    public async IAsyncEnumerable<Result<CursorResult<UnofficialUserInfo>, UnofficialApiError>> GetUserFriendsAsync(UnofficialUserIdentifier identifier, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(identifier.SecureId, "SecureId");

        var b = await RentBrowserAsync(cancellationToken);
        if (!b.IsOk)
        {
            yield return (Result<CursorResult<UnofficialUserInfo>, UnofficialApiError>)b.Error;
            yield break;
        }

        var browser = b.Value;
        try
        {
            // Same flow as followings; only the list code differs.
            await foreach (var item in EnumerateUserListAsync(browser, identifier.SecureId, "21", cancellationToken))
            {
                yield return item;
            }
        }
        finally
        {
            ReturnBrowser(browser);
        }
    }
}
