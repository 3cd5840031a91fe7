/*
 * Serves site templates over the OneSite HTTP API. Reads (one template by id, or the list,
 * optionally filtered by live state) are sent directly through a fresh client from
 * CreateHttpClient, which attaches the current access token and UI language. Create, update,
 * set-live and delete are forwarded to an inner OneSiteService bound to the "site/template" path,
 * so both routes target the same resource.
 */
using System.Net.Http.Headers;
using System.Threading;
using Norvilio.Identity;
using Norvilio.Identity.Client;
using Welrevel.Extensions.Http;
using Welrevel.Extensions.Localization;

namespace Norvilio.OneSite.Services;

/// <summary>
/// OneSite template (site list) service implementation.
/// </summary>
internal sealed class OneSiteTemplateService : IOneSiteTemplateService, IOneSiteService
{
    /// <summary>
    /// Source of the named "onesite" client; each request gets a new instance that is disposed when
    /// that call ends.
    /// </summary>
    readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// Read each time a client is created, so a changed token applies from the next request on.
    /// </summary>
    readonly AuthState _state;
    readonly OneSiteService _templates;

    public OneSiteTemplateService(
        IHttpClientFactory httpClientFactory,
        AuthState state)
    {
        _httpClientFactory = httpClientFactory;
        _state = state;
        // Receives the same factory and auth state as the read path, so writes are built from the
        // same configuration.
        _templates = new OneSiteService(httpClientFactory, state, "site/template");
    }

    HttpClient CreateHttpClient()
    {
        var http = _httpClientFactory.CreateClient("onesite");

        // When no token is present the request goes out with no Authorization header at all,
        // rather than an empty bearer value.
        if (_state.AccessToken is not null)
        {
            http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _state.AccessToken);
        }

        // The invariant culture has no name to send.
        if (Thread.CurrentThread.CurrentUICulture.Name is { Length: > 0 } language)
            http.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(language));

        // Headers are set on this instance only, and because every call creates its own client
        // they never accumulate across requests.
        return http;
    }

    public async Task<System.Text.Json.Nodes.JsonObject> GetAsync(long siteId, CancellationToken cancellationToken)
    {
        using var http = CreateHttpClient();
        using var response = await http.GetAsync($"site/template/{siteId}", cancellationToken)
            .ConfigureAwait(false);
        return await response.ReadFromApiResultAsync<System.Text.Json.Nodes.JsonObject>(cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<List<OneSiteApiSiteItem>> GetListAsync(CancellationToken cancellationToken)
    {
        using var http = CreateHttpClient();

        using var response = await http.GetAsync($"site/template", cancellationToken)
            .ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<List<OneSiteApiSiteItem>>(cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<List<OneSiteApiSiteItem>> GetListAsync(bool liveOnly, CancellationToken cancellationToken)
    {
        using var http = CreateHttpClient();
        // Interpolating a bool yields "True" or "False", so passing true requests
        // site/template?live=True.
        using var response = await http.GetAsync($"site/template?live={liveOnly}", cancellationToken)
            .ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<List<OneSiteApiSiteItem>>(cancellationToken)
            .ConfigureAwait(false);
    }

    public Task<long> CreateAsync(OneSiteApiCreateRequest request, CancellationToken cancellationToken)
        => _templates.CreateAsync(request, cancellationToken);

    public Task UpdateAsync(OneSiteApiUpdateRequest request, CancellationToken cancellationToken)
        => _templates.UpdateAsync(request, cancellationToken);

    public Task SetLiveAsync(OneSiteApiSetLiveRequest request, CancellationToken cancellationToken)
        => _templates.SetLiveAsync(request, cancellationToken);

    public Task UpdateAsync(long siteId, System.Text.Json.Nodes.JsonObject site, CancellationToken cancellationToken)
        => _templates.UpdateAsync(siteId, site, cancellationToken);

    public Task DeleteAsync(long siteId)
        => _templates.DeleteAsync(siteId);
}
