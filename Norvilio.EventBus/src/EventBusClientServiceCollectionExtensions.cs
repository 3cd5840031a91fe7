/*
 * Registers the event bus client with dependency injection: the options are built once at
 * registration and stored as a singleton, and the client becomes a singleton that the container
 * builds from them.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Norvilio.EventBus;

public static class EventBusClientServiceCollectionExtensions
{
    public static IServiceCollection AddEventBusClient(this IServiceCollection services, Action<EventBusClientOptions> optionsAction)
    {
        EventBusClientOptions options = new EventBusClientOptions();
        // The callback runs right away, not when the service is resolved.
        optionsAction(options);
        services.AddSingleton(options);
        // TryAdd keeps a client that is already registered rather than adding a second one.
        services.TryAddSingleton<EventBusClient>();
        return services;
    }
}
