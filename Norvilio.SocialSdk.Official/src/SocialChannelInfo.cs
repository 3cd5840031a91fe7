using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;

/// <summary>
/// A channel (page, group or bot chat) of an authorized account that posts can go to.
/// </summary>
public class SocialChannelInfo
{
    [JsonPropertyName("i")]
    public required string Id { get; init; }

    [JsonPropertyName("n")]
    public string? Name { get; init; }
}
