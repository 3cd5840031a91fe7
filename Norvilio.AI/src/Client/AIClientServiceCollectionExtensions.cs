using Microsoft.Extensions.DependencyInjection;
using Welrevel.Extensions.Http;

namespace Norvilio.AI.Client;

public static class AIClientServiceCollectionExtensions
{
    public const string HttpClientName = "ai";

    /// <summary>
    /// Registers the "ai" HTTP client on the server's API and <see cref="IAIService"/> over it.
    /// </summary>
    public static IServiceCollection AddAIClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient(HttpClientName, http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"))
            .AddApiErrorHandler();
        services.AddSingleton<IAIService, AIClient>();
        return services;
    }
}
