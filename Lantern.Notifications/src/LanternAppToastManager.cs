/*
 * Shows Windows toast notifications and passes their activation arguments on to subscribers. The
 * constructor hooks the toolkit's static activation event and Dispose unhooks it, so an instance
 * keeps receiving activations until it is disposed. RegisterToast stores an app name and icon that
 * ShowToast adds to each later toast; if ShowToast runs first, they are left out.
 */
using Microsoft.Toolkit.Uwp.Notifications;

using System;

namespace Lantern.Notifications;

internal sealed class LanternAppToastManager : IAppToastManager, IDisposable
{
    private const string AppUserModelId = "Norvilio.Autorun";
    private const string regPath = $@"Software\Classes\AppUserModelId\{AppUserModelId}";

    private Uri? _appIcon;
    private string? _appName;

    public LanternAppToastManager()
    {
        ToastNotificationManagerCompat.OnActivated += OnToastNotificationActivated;
    }

    public event Action<string?>? Activated;

    private void OnToastNotificationActivated(ToastNotificationActivatedEventArgsCompat e)
    {
        Activated?.Invoke(e.Argument);
    }

    public void Dispose()
    {
        ToastNotificationManagerCompat.OnActivated -= OnToastNotificationActivated;
    }

    public void RegisterToast(string appName, string? appIcon)
    {
        _appName = appName;
        // The file URI is built by plain prefixing, so the path should be absolute and local;
        // passing null clears any earlier icon.
        _appIcon = appIcon is not null ? new ($"file://{appIcon}") : default;
    }

    public void ShowToast(AppToastMessage message)
    {
        // https://learn.microsoft.com/ru-ru/windows/apps/design/shell/tiles-and-notifications/adaptive-interactive-toasts?tabs=appsdk
        // https://learn.microsoft.com/ru-ru/windows/apps/design/shell/tiles-and-notifications/toast-xml-schema
        var builder = new ToastContentBuilder();

        // Blank or whitespace-only titles and bodies are skipped rather than shown as empty lines.
        if (!string.IsNullOrWhiteSpace(message.Title))
            builder.AddText(message.Title, hintStyle: AdaptiveTextStyle.TitleSubtle);
        if (!string.IsNullOrWhiteSpace(message.Body))
            builder.AddText(message.Body, hintStyle: AdaptiveTextStyle.Base);

        if (message.Argument is not null)
        {
            // Foreground activation returns this argument through OnToastNotificationActivated to
            // Activated when the user clicks the toast.
            builder.AddToastActivationInfo(message.Argument, ToastActivationType.Foreground);
        }

        if (_appName is not null)
            builder.AddText(_appName, hintStyle: AdaptiveTextStyle.Body);
        if (_appIcon is not null)
            builder.AddAppLogoOverride(_appIcon, hintCrop: ToastGenericAppLogoCrop.Circle);

        builder.SetToastDuration(ToastDuration.Long)
               .SetToastScenario(ToastScenario.Default)
               .Show();
    }
}
