using System.Text.Json.Serialization;

namespace Norvilio.OneSite.Services;

public class OneSiteApiCreateRequest
{
    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("d")]
    public string? Description { get; set; }

    /// <summary>The template whose document the new site starts with; none is a blank site.</summary>
    [JsonPropertyName("t")]
    public long? TemplateId { get; set; }
}

public class OneSiteApiUpdateRequest
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("d")]
    public string? Description { get; set; }

    /// <summary>The address https://{path}.sites.example (templates https://sites.example/t/{path}); null with a domain.</summary>
    [JsonPropertyName("p")]
    public string? Path { get; set; }

    [JsonPropertyName("dm")]
    public string? Domain { get; set; }

    [JsonPropertyName("cn")]
    public string? CertName { get; set; }

    [JsonPropertyName("cp")]
    public string? CertPass { get; set; }

    /// <summary>The domain's PFX certificate, when a new one was chosen.</summary>
    [JsonPropertyName("c")]
    public byte[]? Cert { get; set; }
}

public class OneSiteApiSetLiveRequest
{
    [JsonPropertyName("i")]
    public long Id { get; set; }

    [JsonPropertyName("l")]
    public bool Live { get; set; }
}
