using System.Text.Json.Serialization;
using Norvilio.ObjectStorage;

namespace Norvilio.OneSite;

/// <summary>A picture or video of a site: a stored resource by its content hash, or an outside address.</summary>
public class OneSiteMediaLink
{
	[JsonPropertyName("key"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Key { get; set; }

	[JsonPropertyName("url"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? ExternalUrl { get; set; }

	[JsonPropertyName("storage"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public OssResourceStorageType StorageType { get; set; }

	[JsonPropertyName("type"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public OssMediaType MediaType { get; set; }

	public OneSiteMediaLink Clone() => (OneSiteMediaLink)MemberwiseClone();
}
