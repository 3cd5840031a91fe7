using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

[ChangeTracking]
public partial class Page
{
	/// <summary>Not serialized (it would be a cycle): the owner sets it after loading.</summary>
	[JsonIgnore]
	public Site Site { get; set; } = null!;

	[JsonPropertyName("sections")]
	public partial ChangeTrackingList<Section> Sections { get; set; } = [];

	[JsonPropertyName("title"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Title { get; set; }

	/// <summary>Slate 900 until one is chosen (the colour the renderers assume), so opening a page changes nothing.</summary>
	[JsonPropertyName("primary"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial TailwindColor? PrimaryColor { get; set; } = "var(--color-slate-900)";

	[JsonPropertyName("width"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteSize MaxWidth { get; set; }

	[JsonPropertyName("background")]
	public partial Background Background { get; set; } = new();

	[JsonPropertyName("header"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial bool IsShowPageHeader { get; set; }

	[JsonPropertyName("footer"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial bool IsShowPageFooter { get; set; }
}
