using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.Identity.Client;
using Welrevel.Extensions.Http;

namespace Norvilio.Identity;

/// <summary>
/// Client of the identity endpoints (HttpClient "identity", base <c>{ServerAddress}/api/v1/</c>).
/// It keeps the credentials of the last sign-in for the calls that need the access token.
/// </summary>
public class AuthClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private AuthCredentials? _credentials;

    public AuthClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    private HttpClient CreateHttpClient(string? accessToken = null)
    {
        var http = _httpClientFactory.CreateClient(IdentityClientServiceCollectionExtensions.HttpClientName);
        accessToken ??= _credentials?.AccessToken;
        if (accessToken is not null)
        {
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
        return http;
    }

    public async Task SendVerificationCodeAsync(string userName, VerificationCodeType type, CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient()
            .PostAsJsonAsync("auth/vcode", new { userName, type }, cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task SignUpAsync(AuthSignUpRequest request, CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient()
            .PostAsJsonAsync("auth/signup", request, cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Signs in (grant <see cref="AuthGrantTypes.Password"/>, or <see cref="AuthGrantTypes.VCode"/> with the code as password).
    /// </summary>
    public async Task<AuthCredentials> GetAccessTokenAsync(AuthTokenRequest request, CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient()
            .PostAsJsonAsync("auth/token", request, cancellationToken).ConfigureAwait(false);
        return SetCredentials(request.UserName, await response.ReadFromApiNotNullResultAsync<AuthTokenResult>(cancellationToken).ConfigureAwait(false));
    }

    public async Task<AuthCredentials> RefreshAccessTokenAsync(AuthCredentials credentials, CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient()
            .PostAsJsonAsync("auth/token/refresh", new Dictionary<string, string?> { ["refresh_token"] = credentials.RefreshToken }, cancellationToken)
            .ConfigureAwait(false);
        return SetCredentials(credentials.UserName, await response.ReadFromApiNotNullResultAsync<AuthTokenResult>(cancellationToken).ConfigureAwait(false));
    }

    private AuthCredentials SetCredentials(string? userName, AuthTokenResult token)
    {
        return _credentials = new AuthCredentials
        {
            UserName = userName,
            AccessToken = token.AccessToken,
            RefreshToken = token.RefreshToken,
            ExpiresAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + token.ExpiresIn,
        };
    }

    /// <summary>
    /// Revokes the access token of the last sign-in and forgets it.
    /// </summary>
    public async Task RevokeAccessTokenAsync()
    {
        var credentials = Interlocked.Exchange(ref _credentials, null);
        if (credentials?.AccessToken is null)
        {
            return;
        }
        using var response = await CreateHttpClient(credentials.AccessToken).PostAsync("auth/revoke", null).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync().ConfigureAwait(false);
    }

    public async Task<UserBrandInfo> GetUserBrandInfoAsync(CancellationToken cancellationToken = default)
    {
        using var response = await CreateHttpClient().GetAsync("auth/user", cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<UserBrandInfo>(cancellationToken).ConfigureAwait(false);
    }

    public async Task<Stream> GetBrandLogoStreamAsync(Guid brandId, CancellationToken cancellationToken = default)
    {
        var response = await CreateHttpClient().GetAsync($"brand/{brandId}/logo", cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
        return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
    }
}
