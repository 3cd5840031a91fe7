/*
 * Registers each Omni event contract with the event bus under a fixed integer code, and returns
 * the same service collection so more registrations can be chained.
 */
using Norvilio.EventBus;
using Norvilio.Omni.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.Omni;

public static class OmniEventTypeRegistrarExtensions
{
    public static IServiceCollection AddEventBusOmniMessage(this IServiceCollection services)
    {
        // Each event type here gets its own number, running 17 through 24 with 21 not used in this
        // list.
        services.AddEventBusMessageType<OmniAuthorizeEvent>(17);
        services.AddEventBusMessageType<OmniDeauthorizeEvent>(18);
        services.AddEventBusMessageType<OmniDataDeletionEvent>(19);
        services.AddEventBusMessageType<OmniPostStatusChangedEvent>(20);
        services.AddEventBusMessageType<OmniReplyEvent>(22);
        services.AddEventBusMessageType<OmniAutoReplyEvent>(23);
        services.AddEventBusMessageType<OmniChatMessageEvent>(24);
        return services;
    }
}
