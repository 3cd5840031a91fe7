using System.Text.Json.Serialization;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 投稿发布状态变更通知
/// </summary>
public class OmniPostStatusChangedEvent : IOmniEvent
{
    /// <summary>
    /// 投稿 Id
    /// </summary>
    [JsonPropertyName("i")]
    public required long PostId { get; init; }

    [JsonPropertyName("s")]
    public required OmniTaskStatus Status { get; init; }
}
