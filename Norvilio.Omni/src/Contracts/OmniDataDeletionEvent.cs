using System.Text.Json.Serialization;
using Norvilio.EventBus;

namespace Norvilio.Omni.Contracts;

/// <summary>
/// 彻底删除用户授权数据通知，如果不能提供彻底删除的能力则使用删除实名
/// </summary>
public class OmniDataDeletionEvent : IOmniEvent
{
    /// <summary>
    /// 账户 Id
    /// </summary>
    [JsonPropertyName("i")]
    public required long AccountId { get; init; }
}
