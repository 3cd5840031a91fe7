using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// A platform's web API, called with the signed-in account's cookies.
/// </summary>
public interface IUnofficialApiClient
{
    string? Cookie { get; }

    void SetCookie(string cookie);

    /// <summary>
    /// The signed-in user.
    /// </summary>
    Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The signed-in user as a platform page shows it; a null value when the page has none.
    /// </summary>
    Result<UnofficialUserInfo, UnofficialApiError> ExtractUserInfoFromPageContent(string html, bool throwOnError);
}
