using System.Text.Json.Serialization;

namespace Norvilio.OneSite.Services;

/// <summary>A site or template of a list, without its document.</summary>
public class OneSiteApiSiteItem
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("n")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("d")]
    public string? Description { get; set; }

    [JsonPropertyName("p")]
    public string? Path { get; set; }

    [JsonPropertyName("dm")]
    public string? Domain { get; set; }

    [JsonPropertyName("cn")]
    public string? CertName { get; set; }

    [JsonPropertyName("cp")]
    public string? CertPass { get; set; }

    [JsonPropertyName("l")]
    public bool Live { get; set; }

    /// <summary>The tenant whose CDN folder holds the site's own resources.</summary>
    [JsonPropertyName("tn")]
    public Guid TenantId { get; set; }
}
