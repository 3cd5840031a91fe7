/*
 * Plain text section content with one optional localized text, which DeepClone clones when present
 * and JSON omits when null.
 */
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;
using Norvilio.OneSite;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class TextContent : SectionContent
{
	[JsonPropertyName("text"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Text { get; set; }

	protected override SectionContent DeepClone()
		=> new TextContent()
		{
			Text = Text?.Clone()
		};
}
