using System.Text.Json;
using Welrevel.Extensions.Http;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial;

/// <summary>
/// Base of the platform clients: HTTP through the "unofficial" client (or a proxy's), with the
/// account's cookie. What a platform does not offer answers <see cref="UnofficialApiErrorCode.NotSupported"/>.
/// </summary>
internal abstract class UnofficialApiClient(IHttpClientFactory httpClientFactory) : IUnofficialApiClient
{
    /// <summary>
    /// Reads the platforms' DTOs, which are partly public fields named in the JSON's own casing.
    /// </summary>
    protected static JsonSerializerOptions SerializerOptions { get; } = new()
    {
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
    };

    public string? Cookie { get; private set; }

    /// <summary>
    /// The proxy address requests go through; null sends them directly.
    /// </summary>
    public string? Proxy { get; set; }

    public void SetCookie(string cookie) => Cookie = cookie;

    protected virtual HttpClient CreateHttpClient(bool useCookie)
    {
        var httpClient = Proxy is null
            ? httpClientFactory.CreateClient(SocialUnofficialServiceCollectionExtensions.UnofficialHttpClientName)
            : httpClientFactory.CreateClient(Proxy, username: null); // the proxy factory's client (Welrevel.Extensions.Http)
        if (useCookie && Cookie is not null)
        {
            httpClient.DefaultRequestHeaders.Add("Cookie", Cookie);
        }

        return httpClient;
    }

    protected static T CreateDefaultParameter<T>() where T : BaseQueryParameter, new() => new();

    public virtual Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(CancellationToken cancellationToken = default)
        => Task.FromResult<Result<UnofficialUserInfo, UnofficialApiError>>(new UnofficialApiError(UnofficialApiErrorCode.NotSupported));

    public virtual Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(UnofficialUserIdentifier identifier, CancellationToken cancellationToken = default)
        => Task.FromResult<Result<UnofficialUserInfo, UnofficialApiError>>(new UnofficialApiError(UnofficialApiErrorCode.NotSupported));

    public virtual Result<UnofficialUserInfo, UnofficialApiError> ExtractUserInfoFromPageContent(string html, bool throwOnError)
        => new UnofficialApiError(UnofficialApiErrorCode.NotSupported);
}
