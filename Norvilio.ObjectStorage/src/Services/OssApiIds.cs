/*
 * JSON body holding a list of long ids under key "i", empty by default.
 */
using System.Text.Json.Serialization;

namespace Norvilio.ObjectStorage.Services;

public class OssApiIds
{
    [JsonPropertyName("i")]
    public List<long> Ids { get; set; } = [];
}
