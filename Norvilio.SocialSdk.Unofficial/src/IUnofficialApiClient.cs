using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// A platform's web API as a signed-in account (its cookie) sees it.
/// </summary>
public interface IUnofficialApiClient
{
    string? Cookie { get; }

    void SetCookie(string cookie);

    /// <summary>
    /// The signed-in user.
    /// </summary>
    Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(CancellationToken cancellationToken = default);

    Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(UnofficialUserIdentifier identifier, CancellationToken cancellationToken = default);

    /// <summary>
    /// The user shown by a page's html; Ok(null) when the page shows none.
    /// </summary>
    Result<UnofficialUserInfo, UnofficialApiError> ExtractUserInfoFromPageContent(string html, bool throwOnError);
}
