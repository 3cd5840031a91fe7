using System.Text.Json.Serialization;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 账户授权通知
/// </summary>
public class OmniAuthorizeEvent : IOmniEvent
{
    /// <summary>
    /// 账户 Id
    /// </summary>
    [JsonPropertyName("i")]
    public required long AccountId { get; init; }
}
