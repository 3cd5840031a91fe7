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

	/// <summary>The stored resource's address on the CDN (the tenant's, or the public one), else the outside address.</summary>
	public string? GetResourceUrl(Guid tenantId)
	{
		if (Key is null)
			return ExternalUrl;
		return StorageType == OssResourceStorageType.Public
			? ThumbnaiUrlHelper.GetPublicResourceUrl(Key)
			: ThumbnaiUrlHelper.GetResourceUrl(tenantId, Key);
	}
}
