using System.Text.Json.Serialization;
using Norvilio.Omni.Services;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 新私信通知
/// </summary>
public class OmniChatMessageEvent : IOmniEvent
{
    [JsonPropertyName("m")]
    public required IReadOnlyList<OmniApiChatMessage> Messages { get; init; }
}
