using System.Text.Json.Serialization;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 自动回复通知：待发送的评论与私信回复
/// </summary>
public class OmniAutoReplyEvent : IOmniEvent
{
    [JsonPropertyName("c")]
    public List<OmniAutoReplyComment> Comments { get; init; } = [];

    [JsonPropertyName("m")]
    public List<OmniAutoReplyMessage> Messages { get; init; } = [];
}
