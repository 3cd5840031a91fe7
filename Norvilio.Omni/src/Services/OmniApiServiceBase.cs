using System.Net.Http.Headers;
using System.Threading;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.Omni.Services;

/// <summary>
/// The Omni API service base class.
/// </summary>
public abstract class OmniApiServiceBase
{
    private IHttpClientFactory httpClientFactory;
    private AuthState state;

    protected OmniApiServiceBase(IHttpClientFactory httpClientFactory, AuthState state)
    {
        this.httpClientFactory = httpClientFactory;
        this.state = state;
    }

    protected HttpClient CreateHttpClient()
    {
        var client = httpClientFactory.CreateClient("omni");
        // Without a token, requests carry no Authorization header.
        if (state.AccessToken is not null)
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);

        // The language comes from the calling thread's UI culture when the client is created, not
        // when each request is sent. The invariant culture has no name to send.
        if (Thread.CurrentThread.CurrentUICulture.Name is { Length: > 0 } language)
            client.DefaultRequestHeaders.AcceptLanguage.Add(new(language));
        return client;
    }

    /// <summary>
    /// Sends a request and reads its result, which must not be empty.
    /// </summary>
    protected async Task<T> ReadAsync<T>(Func<HttpClient, Task<HttpResponseMessage>> send, CancellationToken cancellationToken = default)
    {
        using var client = CreateHttpClient();
        using var response = await send(client).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<T>(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends a request that answers nothing but its success.
    /// </summary>
    protected async Task SendAsync(Func<HttpClient, Task<HttpResponseMessage>> send, CancellationToken cancellationToken = default)
    {
        using var client = CreateHttpClient();
        using var response = await send(client).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }
}
