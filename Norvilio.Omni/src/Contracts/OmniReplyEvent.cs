/*
 * Implements IOmniEvent and pairs a single add, remove or update status with every reply in the
 * list, so replies with different changes need separate events.
 */
using System.Text.Json.Serialization;
using Norvilio.EventBus;
using Norvilio.Omni.Services;

namespace Norvilio.Omni.Contracts;

public class OmniReplyEvent : IOmniEvent
{
    /// <summary>
    /// 变更状态
    /// </summary>
    [JsonPropertyName("s")]
    public required OmniDataChangeStatus Status { get; set; }

    /// <summary>
    /// 变更的回复 [Immutable]
    /// </summary>
    [JsonPropertyName("r")]
    public required IReadOnlyList<OmniApiReply> Replies { get; set; }
}
