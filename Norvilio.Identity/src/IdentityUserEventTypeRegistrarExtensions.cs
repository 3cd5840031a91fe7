/*
 * Registers IdentityUserEvent as an event bus message type, passing the value 1, through a single
 * service-collection extension.
 */
using Norvilio.EventBus;

namespace Norvilio.Identity
{
    public static class IdentityUserEventTypeRegistrarExtensions
    {
        public static Microsoft.Extensions.DependencyInjection.IServiceCollection AddEventBusIdentityUserMessage(this Microsoft.Extensions.DependencyInjection.IServiceCollection services)
            => services.AddEventBusMessageType<IdentityUserEvent>(1);
    }
}
