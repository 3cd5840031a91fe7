/*
 * Abstract base for every kind of section content, where the _t discriminator picks the derived
 * type in JSON and shared layout settings live. Clone runs the derived DeepClone and then copies
 * these settings, leaving the Section back reference unset.
 */
using Norvilio.OneSite;
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(HeaderContent), "header")]
[JsonDerivedType(typeof(MediaContent), "media")]
[JsonDerivedType(typeof(GridContent), "grid")]
[JsonDerivedType(typeof(LogoCloudContent), "logo-cloud")]
[JsonDerivedType(typeof(StatsContent), "stats")]
[JsonDerivedType(typeof(ContactsContent), "contact")]
[JsonDerivedType(typeof(TextContent), "text")]
public abstract partial class SectionContent : IOneSiteComponent
{
	[JsonPropertyName("template"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Template { get; set; }

	/// <summary>
	/// A span of zero is omitted from JSON, as are default alignments.
	/// </summary>
	[JsonPropertyName("col-span"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial byte ColSpan { get; set; }

	[JsonPropertyName("row-span"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial byte RowSpan { get; set; }

	[JsonPropertyName("align-h"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteAlign HorizontalAlign { get; set; }

	[JsonPropertyName("align-v"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteAlign VerticalAlign { get; set; }

	[JsonIgnore]
	public Section Section { get; set; } = null!;

	/// <summary>
	/// False when Section is null or its Contents is empty, since FirstOrDefault then yields null.
	/// </summary>
	public bool IsFirst()
		=> Section?.Contents.FirstOrDefault() == this;

	public bool IsLast()
		=> Section?.Contents.LastOrDefault() == this;

	public SectionContent Clone()
	{
		// DeepClone builds the new instance with its own fields; the copies below fill in the base
		// fields, so overrides need not.
		SectionContent content = DeepClone();
		content.Template = Template;
		content.RowSpan = RowSpan;
		content.ColSpan = ColSpan;
		content.HorizontalAlign = HorizontalAlign;
		content.VerticalAlign = VerticalAlign;
		return content;
	}

	protected abstract SectionContent DeepClone();
}
