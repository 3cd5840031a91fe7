using System.Text.Json.Serialization;

namespace Norvilio.AI;

/// <summary>
/// 群组匹配结果：B端与C端目标人群的占比分值（0-100）
/// </summary>
public sealed class GroupMatchResult
{
    [JsonPropertyName("b")]
    public int Business { get; set; }

    [JsonPropertyName("c")]
    public int Consumer { get; set; }
}
