using System.Text.Json.Serialization;

namespace Norvilio.AI;

/// <summary>
/// 根据博主资料识别其所在国家/地区（ISO 3166 两位代码）的请求
/// </summary>
public sealed class BloggerRegionRecognizeRequest
{
    [JsonPropertyName("n")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Nickname { get; set; }

    [JsonPropertyName("b")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Bio { get; set; }

    [JsonPropertyName("r")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyCollection<string>? RecentUpdates { get; set; }
}
