using System.Text.Json.Serialization;
using Norvilio.OneSite.Contents;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

[ChangeTracking]
public partial class Section : IOneSiteComponent
{
	[JsonPropertyName("contents")]
	public partial ChangeTrackingList<SectionContent> Contents { get; set; } = [];

	[JsonPropertyName("template"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Template { get; set; }

	[JsonPropertyName("background")]
	public partial Background Background { get; set; } = new();

	[JsonPropertyName("style"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial SectionStyle Style { get; set; }

	[JsonPropertyName("min-height"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteSize MinHeight { get; set; }

	[JsonPropertyName("align-v"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteAlign VerticalAlign { get; set; }

	/// <summary>Not serialized (it would be a cycle): the page renderer sets it.</summary>
	[JsonIgnore]
	public Page Page { get; set; } = null!;

	public bool IsFluid() => Style == SectionStyle.Fluid;

	public bool IsFirst() => Page?.Sections.FirstOrDefault() == this;

	public bool IsLast() => Page?.Sections.LastOrDefault() == this;
}
