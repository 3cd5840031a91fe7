using System.Net;
using Norvilio.EventBus;
using Norvilio.Notifications.Client;
using Microsoft.Extensions.DependencyInjection;
using Welrevel.Extensions.Http;

namespace Norvilio.Notifications;

public static class NotificationClientServiceCollectionExtensions
{
    public const string HttpClientName = "notification";

    public static IServiceCollection AddNotificationClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);

        var baseAddress = options.BaseAddress!.TrimEnd('/') + "/api/v1/";

        services.AddHttpClient(HttpClientName, http => http.BaseAddress = new Uri(baseAddress))
            .AddApiErrorHandler()
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
            {
                UseProxy = false,
                Proxy = null,
                AutomaticDecompression = DecompressionMethods.All
            });

        services.AddEventBusMessageType<NotificationEvent>(2);
        services.AddSingleton<NotificationClient>();
        return services;
    }
}
