namespace Norvilio.Components.Actions;

/// <summary>
/// Dispatched to ask the app to open a URL: in the system browser when <see cref="External"/> is
/// true, else in a window of the app titled <see cref="Title"/>.
/// </summary>
public class OpenWindowAction(string url, string? title, bool external)
{
    public OpenWindowAction(string url, bool external) : this(url, null, external)
    {
    }

    public string Url { get; } = url;
    public string? Title { get; } = title;
    public bool External { get; } = external;
    public UrlAction Action { get; set; }
}
