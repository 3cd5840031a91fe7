using System.Text.Json.Serialization;
using Norvilio.OneSite.Contents;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

[ChangeTracking]
public partial class Section : IOneSiteComponent
{
	[JsonPropertyName("contents")]
	public partial ChangeTrackingList<SectionContent> Contents { get; set; } = [];
}
