using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.OneSite;

public static class OneSiteClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers the "onesite" HTTP client on the server's API.
    /// </summary>
    public static IServiceCollection AddOneSiteClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient("onesite", http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"));
        return services;
    }
}
