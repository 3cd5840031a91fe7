namespace Norvilio.MatrixFramework;

/// <summary>
/// Settings given to <c>AddMatrix</c>.
/// </summary>
public class MatrixOptions
{
    public bool DebugMode { get; set; }

    /// <summary>Icon of the browser environment windows.</summary>
    public string? WindowIcon { get; set; }

    /// <summary>
    /// Folder of the browser environments' user data (one sub-folder per environment). Null until
    /// the user picks one.
    /// </summary>
    public string? UserDataDirectory { get; set; }

    /// <summary>Folder of the environment screenshots, <c>{BrowserId}.png</c>, served at /screenshots/.</summary>
    public string ScreenshotDirectory { get; set; } = "screenshots";

    public string AvatarDirectory { get; set; } = "avatars";

    /// <summary>Config file written for the proxy core.</summary>
    public string? XrayConfigurePath { get; set; }

    /// <summary>Executable of the proxy core.</summary>
    public string? XrayExecutionPath { get; set; }
}
