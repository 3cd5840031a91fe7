using System.Text.Json.Serialization;

namespace Norvilio.AI;

/// <summary>
/// 业务描述优化请求：AI 将用户填写的业务描述整理为清晰简洁的描述
/// </summary>
public sealed class BusinessDescriptionOptimizeRequest
{
    /// <summary>
    /// 用户填写的业务描述
    /// </summary>
    [JsonPropertyName("t")]
    public string TopicDescription { get; set; }

    [JsonPropertyName("m")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public BusinessMode BusinessMode { get; set; }
}
