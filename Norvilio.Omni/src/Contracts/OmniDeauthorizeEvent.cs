using System.Text.Json.Serialization;
using Norvilio.EventBus;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 账户取消授权通知
///     此操作会清理账户注册到平台的所有 Webhook 通知订阅事件
/// </summary>
public class OmniDeauthorizeEvent : IOmniEvent
{
    /// <summary>
    /// 账户 Id
    /// </summary>
    [JsonPropertyName("i")]
    public required long AccountId { get; init; }

    /// <summary>
    /// 取消授权的原因
    /// </summary>
    [JsonPropertyName("r")]
    public string? Reason { get; init; }
}
