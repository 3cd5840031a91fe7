/*
 * Logo cloud content keeps a tracked list of logo items, each holding one optional media link and
 * a back reference to its grid. Removal through IGrid and type-specific cloning are implemented
 * here.
 */
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class LogoCloudContent : SectionContent, IGrid
{
	[JsonPropertyName("items"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial ChangeTrackingList<LogoItem> Items { get; set; } = [];

	/// <summary>
	/// Any IGridItem that is not a LogoItem is ignored.
	/// </summary>
	public void Remove(IGridItem item)
	{
		if (item is LogoItem logo)
			Items.Remove(logo);
	}

	protected override SectionContent DeepClone()
		=> new LogoCloudContent()
		{
			Items = Items.Select(x => new LogoItem()
			{
				Link = x.Link?.Clone()
			}).ToChangeTrackingList()
		};
}

[ChangeTracking]
public partial class LogoItem : IGridItem
{
	/// <summary>
	/// Kept out of JSON so the back reference does not form a cycle.
	/// </summary>
	[JsonIgnore]
	public LogoCloudContent Grid { get; set; } = null!;
	IGrid IGridItem.Grid => Grid;

	[JsonPropertyName("image"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial OneSiteMediaLink? Link { get; set; }
}
