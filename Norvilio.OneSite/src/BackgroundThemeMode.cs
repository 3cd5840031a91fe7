namespace Norvilio.OneSite;

public enum BackgroundThemeMode : byte
{
    /// <summary>
    /// Inherits from parent (Site or Section)
    /// </summary>
    Inherit,
    /// <summary>
    /// System auto-controls with light theme (override parent's settings)
    /// </summary>
    AutoLight,
    /// <summary>
    /// System auto-controls with dark theme (override parent's settings)
    /// </summary>
    AutoDark,
    /// <summary>
    /// Manually force light theme (override parent's settings)
    /// </summary>
    ManualLight,
    /// <summary>
    /// Manually force dark theme (override parent's settings)
    /// </summary>
    ManualDark,
}
