using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.OneSite.Services;

/// <summary>
/// The user's sites on the OneSite API ("site/…"); the template service makes the same calls on
/// "site/template/…".
/// </summary>
internal sealed class OneSiteService(IHttpClientFactory httpClientFactory, AuthState state, string path) : IOneSiteService
{
    HttpClient CreateHttpClient()
    {
        var http = httpClientFactory.CreateClient("onesite");
        if (state.AccessToken is not null)
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
        if (Thread.CurrentThread.CurrentUICulture.Name is { Length: > 0 } language)
            http.DefaultRequestHeaders.AcceptLanguage.Add(new(language));
        return http;
    }

    async Task SendAsync(Func<HttpClient, Task<HttpResponseMessage>> send, CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await send(http).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
    }

    public async Task<long> CreateAsync(OneSiteApiCreateRequest request, CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await http.PostAsJsonAsync(path, request, cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<long>(cancellationToken).ConfigureAwait(false);
    }

    public Task UpdateAsync(OneSiteApiUpdateRequest request, CancellationToken cancellationToken = default)
        => SendAsync(http => http.PutAsJsonAsync($"{path}/{request.Id}", request, cancellationToken), cancellationToken);

    public Task SetLiveAsync(OneSiteApiSetLiveRequest request, CancellationToken cancellationToken = default)
        => SendAsync(http => http.PostAsJsonAsync($"{path}/{request.Id}/live", request, cancellationToken), cancellationToken);

    public async Task<JsonObject> GetAsync(long siteId, CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await http.GetAsync($"{path}/{siteId}", cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiResultAsync<JsonObject>(cancellationToken).ConfigureAwait(false);
    }

    public async Task<List<OneSiteApiSiteItem>> GetListAsync(CancellationToken cancellationToken = default)
    {
        using var http = CreateHttpClient();
        using var response = await http.GetAsync(path, cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<List<OneSiteApiSiteItem>>(cancellationToken).ConfigureAwait(false);
    }

    public Task UpdateAsync(long siteId, JsonObject site, CancellationToken cancellationToken = default)
        => SendAsync(http => http.PutAsJsonAsync($"{path}/{siteId}/content", site, cancellationToken), cancellationToken);

    public Task DeleteAsync(long siteId)
        => SendAsync(http => http.DeleteAsync($"{path}/{siteId}"));
}
