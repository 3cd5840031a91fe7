namespace Norvilio.MatrixFramework;

public class MatrixOptions
{
    public bool DebugMode { get; set; }
    public string WindowIcon { get; set; }
    /// <summary>Where the accounts' data lives; null until the user picks it.</summary>
    public string? UserDataDirectory { get; set; }
    public string ScreenshotDirectory { get; set; }
    public string AvatarDirectory { get; set; }
    public string XrayConfigurePath { get; set; }
    public string XrayExecutionPath { get; set; }
}
