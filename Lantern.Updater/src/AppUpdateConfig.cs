/*
 * JSON model of an app's name and versions that can report the highest version and save itself to
 * a file.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json.Serialization;

namespace Lantern.Updater;

public class AppUpdateConfig
{
	[JsonPropertyName("name")]
	public string Name { get; set; } = null!;

	[JsonPropertyName("versions")]
	public AppUpdateVersion[] Versions { get; set; } = [];

	public AppUpdateVersion? GetLatestVersion()
	{
		AppUpdateVersion? latest = null;

		// Scans from the end with a strict greater-than, so among equal versions the last array
		// entry wins; an empty array returns null.
		for (int i = Versions.Length - 1; i >= 0; i--)
		{
			AppUpdateVersion version = Versions[i];
			if (latest is null)
			{
				latest = version;
			}
			else if (version.Version > latest.Version)
			{
				latest = version;
			}
		}

		return latest;
	}

	public void SaveAs(string path)
	{
		string json = System.Text.Json.JsonSerializer.Serialize(
			this,
			typeof(AppUpdateConfig),
			UpdateJsonSerializerContext.DefaultContext);

		// Overwrites any existing file; Encoding.UTF8 writes a byte-order mark.
		File.WriteAllText(path, json, Encoding.UTF8);
	}
}
