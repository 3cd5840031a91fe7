using System.Text.Json.Serialization;
using Norvilio.EventBus;

namespace Norvilio.Notifications;

/// <summary>
/// 通知 (event bus message 2, and the items of the notification list)
/// </summary>
public class NotificationEvent : IEvent
{
    [JsonPropertyName("i")]
    public long Id { get; init; }

    [JsonPropertyName("t")]
    public string Title { get; init; } = "";

    [JsonPropertyName("b")]
    public string Body { get; init; } = "";

    /// <summary>
    /// 创建时间 (unix s)
    /// </summary>
    [JsonPropertyName("at")]
    public long CreatedAt { get; init; }

    [JsonPropertyName("r")]
    public bool IsRead { get; set; }
}
