using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;

namespace Lantern;

/// <summary>
/// Options of a <see cref="BrowserWindow"/>: its window and the WebView2 it hosts.
/// </summary>
public class BrowserWindowOptions
{
    public string? Title { get; set; }
    public string? Icon { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int MinWidth { get; set; }
    public int MinHeight { get; set; }
    public bool IsResizable { get; set; } = true;
    public bool CustomTitleBar { get; set; }
    public Color TitleBarColor { get; set; }

    public string? UserDataFolder { get; set; }
    public bool IsExclusiveUserDataFolderAccess { get; set; }
    public bool IsInPrivateMode { get; set; }
    public List<string>? InjectScripts { get; set; }
    /// <summary>The proxy the WebView goes out through (scheme://host:port); null for direct.</summary>
    public string? ProxyServer { get; set; }

    public bool IsScriptEnabled { get; set; } = true;
    public bool IsWebMessageEnabled { get; set; } = true;
    public bool IsWebSecurityDisabled { get; set; }
    public bool IsMuted { get; set; }
    public bool IsGpuDisabled { get; set; }
    public bool IsDefaultAcceleratorKeysEnabled { get; set; }
    public bool IsDefaultContextMenusEnabled { get; set; }
    public bool IsDevToolsEnabled { get; set; }
    public bool IsStatusBarEnabled { get; set; }
    public bool IsBuiltInErrorPageEnabled { get; set; }
    public bool IsHostObjectsAllowed { get; set; }
    public bool IsNavBarEnabled { get; set; }
    public bool IsZoomControlEnabled { get; set; }
    public bool IsPasswordAutosaveEnabled { get; set; }
    public bool IsGeneralAutofillEnabled { get; set; }
    public bool AllowPermissionNotifications { get; set; }
    public bool IsLanguageFromIp { get; set; }
    public bool IsTimezoneFromIp { get; set; }
    public bool IsWebRtcHidden { get; set; }
}
