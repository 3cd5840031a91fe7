using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.AI.Client;

public static class AIClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers the "ai" HTTP client on the server's API.
    /// </summary>
    public static IServiceCollection AddAIClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient("ai", http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"));
        return services;
    }
}
