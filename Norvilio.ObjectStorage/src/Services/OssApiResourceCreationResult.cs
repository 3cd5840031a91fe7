/*
 * Result of creating resources, with a timestamp under "t" and list "i". Each list entry maps a
 * new resource id to a Guid upload id, and both of its fields are required.
 */
using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiResourceCreationResult
{
    [JsonPropertyName("t")]
    public long CreatedAt { get; set; }

    [JsonPropertyName("i")]
    public List<OssApiResourceCreatedIdMap> Items { get; set; } = [];
}

public class OssApiResourceCreatedIdMap
{
    [JsonPropertyName("i")]
    public required long Id { get; set; }

    [JsonPropertyName("u")]
    public required Guid UploadId { get; set; }
}
