/*
 * Holds a QR login payload serialized with one-letter JSON names. Url and Token must be set, and a
 * null Data is left out when writing.
 */
using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Official;
public class SocialAuthQrCode
{
    [JsonPropertyName("u")]
    public required string Url { get; init; }

    [JsonPropertyName("t")]
    public required string Token { get; init; }

    [JsonPropertyName("k")]
    public string? Ticket { get; init; } = null;

    [JsonPropertyName("d")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public byte[]? Data { get; set; } = null;
}
