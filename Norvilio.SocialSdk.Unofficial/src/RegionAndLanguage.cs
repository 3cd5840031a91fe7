/*
 * Holds an optional region and language that serialize to the short keys r and l, omitting any
 * null one.
 */
using System.Text.Json.Serialization;

namespace Norvilio.SocialSdk.Unofficial;

sealed class RegionAndLanguage
{
    [JsonPropertyName("r")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Region { get; set; }

    [JsonPropertyName("l")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Language { get; set; }
}
