using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiId
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
}

/// <summary>
/// The user's personal resources and the public ones, with the categories of both.
/// </summary>
public class OssApiResourceResult
{
    /// <summary>
    /// The user's folder on the CDN (personal thumbnails and media).
    /// </summary>
    [JsonPropertyName("tn")]
    public Guid TenantId { get; set; }

    [JsonPropertyName("c")]
    public List<OssApiResourceCategory> Categories { get; set; } = [];

    [JsonPropertyName("r")]
    public List<OssApiResource> Resources { get; set; } = [];
}

public class OssApiResource
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
    [JsonPropertyName("s")]
    public OssResourceStorageType StorageType { get; set; }
    [JsonPropertyName("c")]
    public long? CategoryId { get; set; }
    [JsonPropertyName("t")]
    public long CreatedAt { get; set; }
    [JsonPropertyName("n")]
    public required string FileName { get; set; }
    [JsonPropertyName("h")]
    public required string Hash { get; set; }
    [JsonPropertyName("m")]
    public OssMediaType MediaType { get; set; }
    [JsonPropertyName("z")]
    public long Size { get; set; }
    [JsonPropertyName("d")]
    public int Duration { get; set; }
    [JsonPropertyName("w")]
    public int Width { get; set; }
    [JsonPropertyName("ht")]
    public int Height { get; set; }
}
