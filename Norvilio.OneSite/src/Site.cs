using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

/// <summary>A site's document: its pages and logo, kept by the server as JSON (IOneSiteService's JsonObject).</summary>
[ChangeTracking]
public partial class Site
{
	[JsonPropertyName("pages")]
	public partial ChangeTrackingList<Page> Pages { get; set; } = [];

	[JsonPropertyName("logo"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial OneSiteMediaLink? Logo { get; set; }
}
