/*
 * Header section content holding an optional localized title, subtitle and description plus a list
 * of buttons. Null texts are left out of the JSON, and DeepClone supplies the type-specific half
 * of SectionContent.Clone.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class HeaderContent : SectionContent
{
	[JsonPropertyName("title"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Title { get; set; }

	[JsonPropertyName("subtitle"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Subtitle { get; set; }

	[JsonPropertyName("desc"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Description { get; set; }

	[JsonPropertyName("buttons"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial ChangeTrackingList<Button> Buttons { get; set; } = [];

	/// <summary>
	/// The texts are cloned, but the spread only builds a new list, so the Button entries
	/// themselves are not cloned.
	/// </summary>
	protected override SectionContent DeepClone()
		=> new HeaderContent()
		{
			Title = Title?.Clone(),
			Subtitle = Subtitle?.Clone(),
			Description = Description?.Clone(),
			Buttons = [.. Buttons]
		};
}
