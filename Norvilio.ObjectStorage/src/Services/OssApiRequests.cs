using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiUploadInitRequest
{
    [JsonPropertyName("n")]
    public required string FileName { get; set; }

    [JsonPropertyName("h")]
    public required string Hash { get; set; }

    [JsonPropertyName("d")]
    public int Duration { get; set; }

    [JsonPropertyName("m")]
    public OssMediaType MediaType { get; set; }

    [JsonPropertyName("w")]
    public int Width { get; set; }

    [JsonPropertyName("ht")]
    public int Height { get; set; }

    [JsonPropertyName("s")]
    public long TotalSize { get; set; }

    [JsonPropertyName("st")]
    public ObjectStorageType StorageType { get; set; }
}

public class OssApiResourceCreationRequest
{
    [JsonPropertyName("s")]
    public OssResourceStorageType StorageType { get; set; }

    [JsonPropertyName("c")]
    public long? CategoryId { get; set; }

    /// <summary>
    /// The finished uploads that become resources, one each.
    /// </summary>
    [JsonPropertyName("u")]
    public List<Guid> UploadIds { get; set; } = [];
}

public class OssApiRenameRequest
{
    [JsonPropertyName("n")]
    public required string Name { get; set; }
}
