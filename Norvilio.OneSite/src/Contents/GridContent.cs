using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class GridContent : SectionContent, IGrid
{
	[JsonPropertyName("items"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial ChangeTrackingList<GridItem> Items { get; set; } = [];

	/// <summary>Items per row, 1 to 6.</summary>
	[JsonPropertyName("cols")]
	public partial int GridColumns { get; set; } = 3;

	[JsonPropertyName("type"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial GridType GridType { get; set; }

	[JsonPropertyName("item-style"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial GridItemStyles ItemStyle { get; set; }

	[JsonPropertyName("item-background"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial Background? ItemBackground { get; set; }

	[JsonPropertyName("image-type"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial GridItemImageType ImageType { get; set; }

	[JsonPropertyName("image-size"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteSize ImageSize { get; set; }

	[JsonPropertyName("aspect"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
	public partial OneSiteAspectRatio AspectRatio { get; set; }

	public void Remove(IGridItem item)
	{
		if (item is GridItem gridItem)
			Items.Remove(gridItem);
	}

	protected override SectionContent DeepClone()
		=> new GridContent()
		{
			Items = Items.Select(x => new GridItem()
			{
				Media = x.Media?.Clone(),
				Title = x.Title?.Clone(),
				Subtitle = x.Subtitle?.Clone(),
				Description = x.Description?.Clone()
			}).ToChangeTrackingList()
		};
}

[ChangeTracking]
public partial class GridItem : IGridItem
{
	[JsonIgnore]
	public GridContent Grid { get; set; } = null!;
	IGrid IGridItem.Grid => Grid;

	[JsonPropertyName("media"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial OneSiteMediaLink? Media { get; set; }

	[JsonPropertyName("title"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Title { get; set; }

	[JsonPropertyName("subtitle"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Subtitle { get; set; }

	[JsonPropertyName("desc"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial LocalizationText? Description { get; set; }
}
