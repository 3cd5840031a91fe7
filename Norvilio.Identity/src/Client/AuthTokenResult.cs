using System.Text.Json.Serialization;

namespace Norvilio.Identity.Client;

/// <summary>
/// The token endpoint's answer.
/// </summary>
public class AuthTokenResult
{
    [JsonPropertyName("access_token")]
    public string AccessToken { get; set; }

    [JsonPropertyName("refresh_token")]
    public string RefreshToken { get; set; }

    [JsonPropertyName("expires_in")]
    public long ExpiresIn { get; set; }
}
