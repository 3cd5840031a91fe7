/*
 * Settings for the event bus client, adding a retry interval to the HTTP options.
 */
namespace Norvilio.EventBus;

public class EventBusClientOptions : HttpClientOptions
{
    /// <summary>
    /// Used both as the pause between first-connection attempts and as the upper limit of the
    /// reconnect delay.
    /// </summary>
    public int RetryDelaySeconds { get; set; } = 5;
}
