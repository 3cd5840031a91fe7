/*
 * Quick-reply creation and update request bodies, serialized with one-letter JSON keys.
 */
using System.Text.Json.Serialization;

namespace Norvilio.Omni.Services;

public sealed class OmniApiQuickReplyCreationRequest
{
    [JsonPropertyName("t")]
    public required string Text { get; set; }
}

public sealed class OmniApiQuickReplyUpdateRequest
{
    /// <summary>
    /// Not required, so it stays 0 when the JSON omits "i".
    /// </summary>
    [JsonPropertyName("i")]
    public long ReplyId { get; set; }

    [JsonPropertyName("t")]
    public required string Text { get; set; }
}
