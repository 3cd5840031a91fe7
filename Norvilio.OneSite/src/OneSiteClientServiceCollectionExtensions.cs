using Microsoft.Extensions.DependencyInjection;
using Norvilio.Identity;
using Norvilio.OneSite.Services;
using Welrevel.Extensions.Http;
using Welrevel.Extensions.Localization;

namespace Norvilio.OneSite;

public static class OneSiteClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers the "onesite" HTTP client on the server's API, the site and template services on it,
    /// the sites' state and the "ones" texts.
    /// </summary>
    public static IServiceCollection AddOneSiteClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient("onesite", http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"))
            .AddApiErrorHandler();
        services.AddLocalizationResource("ones", "Localization.ones", typeof(OneSiteState).Assembly.GetName().Name!);
        services.AddSingleton<IOneSiteService>(sp => new OneSiteService(sp.GetRequiredService<IHttpClientFactory>(), sp.GetRequiredService<AuthState>(), "site"));
        services.AddSingleton<IOneSiteTemplateService, OneSiteTemplateService>();
        services.AddSingleton<OneSiteState>();
        return services;
    }
}
