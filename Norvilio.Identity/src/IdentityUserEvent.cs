using System.Text.Json.Serialization;
using Norvilio.EventBus;

namespace Norvilio.Identity;

/// <summary>
/// 用户事件 (event bus message 1)
/// </summary>
public class IdentityUserEvent : IEvent
{
    [JsonPropertyName("t")]
    public IdentityUserEventType Type { get; init; }
}
