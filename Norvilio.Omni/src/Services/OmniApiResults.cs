/*
 * Omni API result shapes: a quick reply, a single id, an id list and a scheduled post's id, each
 * read through one-letter JSON keys.
 */
using System.Text.Json.Serialization;

namespace Norvilio.Omni.Services;

public sealed class OmniApiQuickReply
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
    [JsonPropertyName("t")]
    public string? Text { get; set; }
}

public class OmniApiId
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
}

public class OmniApiIds
{
    /// <summary>
    /// Starts as an empty list, so it is not null when the JSON omits "i".
    /// </summary>
    [JsonPropertyName("i")]
    public List<long> Ids { get; set; } = [];
}

public class OmniApiPostScheduleResult
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
}
