using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;

/// <summary>
/// The key a platform issues for its API (e.g. a Telegram bot token), given instead of an OAuth sign-in.
/// </summary>
public class SocialAuthApiKey
{
    [JsonPropertyName("k")]
    public required string Key { get; init; }
}
