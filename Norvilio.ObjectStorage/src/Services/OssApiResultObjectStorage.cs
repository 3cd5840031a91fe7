/*
 * Response models for a category and for upload start. A category carries its id, scope, name and
 * creation time. An upload-start result carries a required upload id and an optional URL. The URL
 * is left out of serialized JSON when null.
 */
using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiResourceCategory
{
    [JsonPropertyName("i")]
    public long Id { get; set; }
    [JsonPropertyName("s")]
    public OssResourceStorageType StorageType { get; set; }
    [JsonPropertyName("n")]
    public required string Name { get; set; }
    [JsonPropertyName("t")]
    public required long CreatedAt { get; set; }
}

public class OssApiUploadInitResult
{
    [JsonPropertyName("u")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Url { get; set; }

    [JsonPropertyName("i")]
    public required Guid UploadId { get; set; }
}
