/*
 * Bundles a user, a brand and contacts under one-letter JSON keys; all three are required init
 * properties and must be set at construction.
 */
using System.Text.Json.Serialization;

namespace Norvilio.Identity;

public class UserBrandInfo
{
    [JsonPropertyName("u")]
    public required UserInfo User { get; init; }
    [JsonPropertyName("b")]
    public required BrandInfo Brand { get; init; }
    [JsonPropertyName("c")]
    public required ContactInfo Contacts { get; init; }
}
