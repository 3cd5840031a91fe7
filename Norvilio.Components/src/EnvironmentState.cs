using System.Globalization;
using System.Reflection;

namespace Norvilio.Components;

/// <summary>
/// The app's version and its interface language as the screens show them.
/// </summary>
public class EnvironmentState
{
    public string Version { get; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

    /// <summary>"en-US", "zh-CN", or null to follow the system.</summary>
    public string? Language { get; private set; }

    public void SetLanguage(string? language)
    {
        Language = language;
        var culture = language is null ? CultureInfo.InstalledUICulture : CultureInfo.GetCultureInfo(language);
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
    }
}
