/*
 * Stats section content holding a tracked list of name and value string pairs, cloned item by
 * item.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using SourceGeneration.ChangeTracking;

namespace Norvilio.OneSite.Contents;

[ChangeTracking]
public partial class StatsContent : SectionContent
{
	[JsonPropertyName("items"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public partial ChangeTrackingList<StatItem> Items { get; set; } = [];

	/// <summary>
	/// Each item is rebuilt so the clone does not share StatItem objects; the strings themselves
	/// are shared.
	/// </summary>
	protected override SectionContent DeepClone()
		=> new StatsContent()
		{
			Items = Items.Select(x => new StatItem()
			{
				Name = x.Name,
				Value = x.Value
			}).ToChangeTrackingList(),
		};
}

public class StatItem
{
	/// <summary>
	/// required forces callers to set Name and Value in the initializer.
	/// </summary>
	[JsonPropertyName("name"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public required string Name { get; set; }
	
	[JsonPropertyName("value"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public required string Value { get; set; }
}
