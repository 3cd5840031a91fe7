using System.Text.Json.Serialization;

namespace Lantern.Updater;

/// <summary>
/// The update manifest's JSON (<see cref="AppUpdateConfig"/>), written indented.
/// </summary>
[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(AppUpdateConfig))]
internal partial class UpdateJsonSerializerContext : JsonSerializerContext
{
    public static UpdateJsonSerializerContext DefaultContext => Default;
}
