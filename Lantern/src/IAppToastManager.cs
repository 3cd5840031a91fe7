using System;

namespace Lantern;

/// <summary>
/// Desktop toasts; <see cref="Activated"/> gives the argument of a toast the user clicked.
/// </summary>
public interface IAppToastManager
{
    event Action<string?>? Activated;

    void RegisterToast(string appName, string? appIcon);

    void ShowToast(AppToastMessage message);
}

public class AppToastMessage
{
    public string? Title { get; set; }
    public string? Body { get; set; }
    public string? Argument { get; set; }
}
