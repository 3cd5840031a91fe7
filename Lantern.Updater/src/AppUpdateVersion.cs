/*
 * One published version entry; a missing version defaults to 0.0.1, and a null description is left
 * out of written JSON.
 */
using System;
using System.Text.Json.Serialization;

namespace Lantern.Updater;

public class AppUpdateVersion
{
	[JsonPropertyName("version")]
	public Version Version { get; set; } = new Version(0, 0, 1);

	[JsonPropertyName("desc")]
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string? Description { get; set; }
}
