/*
 * Connection states reported by the client's Status property.
 */
namespace Norvilio.EventBus;

public enum EventBusConnectionStatus : byte
{
    /// <summary>
    /// This is the default value (0) when no status has been set.
    /// </summary>
    Unconnected,
    Connecting,
    Connected,
    ConnectionFailed,
}
