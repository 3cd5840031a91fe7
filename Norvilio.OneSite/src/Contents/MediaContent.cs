/*
 * Single media section content: an optional media link with an aspect ratio and a size, both
 * omitted from JSON while they hold their enum default.
 */
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class MediaContent : SectionContent
{
	[JsonPropertyName("media"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial OneSiteMediaLink? Media { get; set; }
	
	[JsonPropertyName("aspect"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteAspectRatio AspectRatio { get; set; }
	
	[JsonPropertyName("size"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteSize MediaSize { get; set; }

	/// <summary>
	/// Only the link is cloned; the two enum values are copied by value.
	/// </summary>
	protected override SectionContent DeepClone()
		=> new MediaContent()
		{
			Media = Media?.Clone(),
			MediaSize = MediaSize,
			AspectRatio = AspectRatio
		};
}
