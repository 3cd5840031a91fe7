using Norvilio.EventBus;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// An Omni notice pushed by the event bus (registered by <see cref="OmniEventTypeRegistrarExtensions"/>).
/// </summary>
public interface IOmniEvent : IEvent
{
}
