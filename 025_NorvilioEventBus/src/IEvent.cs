using System.Text.Json.Serialization;

namespace Norvilio.EventBus;

/// <summary>
/// An event pushed by the server on the event bus. The concrete type is picked by the "$type"
/// discriminator registered with AddEventBusMessageType.
/// </summary>
[JsonPolymorphic]
public interface IEvent
{
}
