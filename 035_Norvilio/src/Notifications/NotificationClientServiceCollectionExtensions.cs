using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.Notifications;

public static class NotificationClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers the "notifications" HTTP client on the server's API.
    /// </summary>
    public static IServiceCollection AddNotificationClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient("notifications", http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"));
        return services;
    }
}
