using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;

/// <summary>
/// The profile of an authorized account, as the platform's official API gives it.
/// </summary>
public class SocialUserInfo
{
    [JsonPropertyName("r")]
    public required string RawId { get; init; }

    [JsonPropertyName("n")]
    public string? Name { get; init; }

    [JsonPropertyName("a")]
    public string? AvatarUrl { get; init; }
}
