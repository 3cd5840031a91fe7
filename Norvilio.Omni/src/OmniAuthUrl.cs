/*
 * Holds one required URL, read and written in JSON under the key "u".
 */
using System.Text.Json.Serialization;

namespace Norvilio.Omni;

public class OmniAuthUrl
{
    [JsonPropertyName("u")]
    public required string Url { get; set; }
}
