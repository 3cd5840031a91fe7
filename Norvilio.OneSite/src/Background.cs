using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite;

/// <summary>The background of a page, a section or a grid's cards: a colour, a picture or video, overlay layers.</summary>
[ChangeTracking]
public partial class Background
{
	[JsonPropertyName("color"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial TailwindColor? Color { get; set; }

	[JsonPropertyName("theme"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial BackgroundThemeMode ThemeMode { get; set; }

	[JsonPropertyName("media"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial OneSiteMediaLink? Media { get; set; }

	[JsonPropertyName("overlays")]
	public partial ChangeTrackingList<BackgroundOverlay> OverlayLayers { get; set; } = [];

	/// <summary>Dark by its own theme mode; Inherit leaves it to the parent.</summary>
	public bool IsDark() => ThemeMode is BackgroundThemeMode.AutoDark or BackgroundThemeMode.ManualDark;
}

/// <summary>A decoration layer drawn over a background; equal by type, so a list finds and removes it.</summary>
public record BackgroundOverlay([property: JsonPropertyName("type")] string Type)
{
	public static readonly BackgroundOverlay BlobOverlay = new("blob");

	public static readonly BackgroundOverlay GridOverlay = new("grid");
}
