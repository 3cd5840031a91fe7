using System.Net.Http.Headers;
using System.Threading;
using Norvilio.Identity;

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
        // when each request is sent.
        client.DefaultRequestHeaders.AcceptLanguage.Add(new(Thread.CurrentThread.CurrentUICulture.Name));
        return client;
    }
}
