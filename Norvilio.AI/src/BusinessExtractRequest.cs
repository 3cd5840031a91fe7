using System.Text.Json.Serialization;

namespace Norvilio.AI;

/// <summary>
/// 从业务描述中提取搜索词或业务标签的请求
/// </summary>
public sealed class BusinessExtractRequest
{
    /// <summary>
    /// 业务描述
    /// </summary>
    [JsonPropertyName("t")]
    public string TopicDescription { get; set; }

    /// <summary>
    /// 搜索词的语言（CultureInfo.Name），为空时使用业务描述的语言
    /// </summary>
    [JsonPropertyName("l")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyCollection<string>? Languages { get; set; }

    [JsonPropertyName("m")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public BusinessMode BusinessMode { get; set; }
}
