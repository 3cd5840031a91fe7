// Stands in for Microsoft.Toolkit.Uwp.Notifications (Windows toasts, Windows only): Show() writes the toast's
// texts and activation argument to stderr, as the log of what the user would have seen.
namespace Microsoft.Toolkit.Uwp.Notifications;

public enum AdaptiveTextStyle { Body, Base, TitleSubtle }

public enum ToastActivationType { Foreground }

public enum ToastGenericAppLogoCrop { Circle }

public enum ToastDuration { Long }

public enum ToastScenario { Default }

public class ToastNotificationActivatedEventArgsCompat
{
    public string Argument { get; init; } = "";
}

public delegate void OnActivated(ToastNotificationActivatedEventArgsCompat e);

public static class ToastNotificationManagerCompat
{
    /// <summary>Raised when the user clicks a toast; no desktop here shows one, so it is never raised.</summary>
    public static event OnActivated? OnActivated;
}

public class ToastContentBuilder
{
    private readonly List<string> _texts = [];
    private string? _argument;

    public ToastContentBuilder AddText(string text, AdaptiveTextStyle? hintStyle = null)
    {
        _texts.Add(text);
        return this;
    }

    public ToastContentBuilder AddToastActivationInfo(string launchArgs, ToastActivationType activationType)
    {
        _argument = launchArgs;
        return this;
    }

    public ToastContentBuilder AddAppLogoOverride(Uri uri, ToastGenericAppLogoCrop? hintCrop = null) => this;

    public ToastContentBuilder SetToastDuration(ToastDuration duration) => this;

    public ToastContentBuilder SetToastScenario(ToastScenario scenario) => this;

    public void Show() => Console.Error.WriteLine($"toast: {string.Join(" | ", _texts)} (argument: {_argument})");
}
