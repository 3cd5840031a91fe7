/*
 * Category creation body with a required name under "n". Scope "s" falls back to Personal (0) when
 * omitted.
 */
using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiResourceCategoryCreationRequest
{
    [JsonPropertyName("n")]
    public required string Name { get; set; }

    [JsonPropertyName("s")]
    public OssResourceStorageType StorageType { get; set; }
}
