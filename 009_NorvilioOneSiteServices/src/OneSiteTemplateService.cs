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
    readonly IHttpClientFactory _httpClientFactory;
    readonly AuthState _state;

    public OneSiteTemplateService(
        IHttpClientFactory httpClientFactory,
        AuthState state)
    {
        _httpClientFactory = httpClientFactory;
        _state = state;
    }

    HttpClient CreateHttpClient()
    {
        var http = _httpClientFactory.CreateClient("onesite");

        if (_state.AccessToken is not null)
        {
            http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _state.AccessToken);
        }

        http.DefaultRequestHeaders.AcceptLanguage.Add(
            new StringWithQualityHeaderValue(Thread.CurrentThread.CurrentUICulture.Name));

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
        using var response = await http.GetAsync($"site/template?live={liveOnly}", cancellationToken)
            .ConfigureAwait(false);
        return await response.ReadFromApiNotNullResultAsync<List<OneSiteApiSiteItem>>(cancellationToken)
            .ConfigureAwait(false);
    }
}
