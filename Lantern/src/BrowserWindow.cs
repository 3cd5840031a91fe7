using Avalonia.Controls;
using Avalonia.Media;
using Color = Avalonia.Media.Color;
using Microsoft.Web.WebView2.Core;
using System;
using System.Linq;
using System.Threading;

namespace Lantern;

public interface IBrowserWindow
{
    WindowState WindowState { get; set; }

    void Show(bool activate);

    void Hide();

    void Close();
}

public interface IBrowserWindowFactory
{
    IBrowserWindow Create(IServiceProvider services);
}

/// <summary>
/// A window hosting a WebView2; the WebView is created when the window first opens.
/// </summary>
public class BrowserWindow : Window, IBrowserWindow
{
    private readonly CancellationTokenSource _closed = new();
    private CoreWebView2Controller? _controller;

    public BrowserWindow(BrowserWindowOptions options)
    {
        Options = options;
    }

    public BrowserWindowOptions Options { get; }

    public CoreWebView2 WebView { get; private set; } = null!;

    public CancellationToken WindowClosed => _closed.Token;

    public void Show(bool activate)
    {
        Show();
        if (activate)
        {
            if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
            Activate();
        }
    }

    /// <summary>
    /// Navigates the WebView. A call before the WebView exists is dropped: <see cref="OnWebViewInitialized"/> is the place to navigate first.
    /// </summary>
    public void Navigate(string url) => WebView?.Navigate(url);

    protected override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        if (_controller is not null) return;

        Title = Options.Title;
        if (Options.Icon is not null) Icon = new WindowIcon(Options.Icon);
        if (Options.Width > 0) Width = Options.Width;
        if (Options.Height > 0) Height = Options.Height;
        MinWidth = Options.MinWidth;
        MinHeight = Options.MinHeight;
        CanResize = Options.IsResizable;
        if (Options.CustomTitleBar) SystemDecorations = SystemDecorations.None;
        if (!Options.TitleBarColor.IsEmpty)
            Background = new SolidColorBrush(Color.FromArgb(Options.TitleBarColor.A, Options.TitleBarColor.R, Options.TitleBarColor.G, Options.TitleBarColor.B));

        string?[] arguments = [
            Options.IsWebSecurityDisabled ? "--disable-web-security" : null,
            Options.IsMuted ? "--mute-audio" : null,
            Options.IsGpuDisabled ? "--disable-gpu" : null,
            Options.ProxyServer is null ? null : $"--proxy-server={Options.ProxyServer}",
            Options.Width > 0 && Options.Height > 0 ? $"--window-size={Options.Width},{Options.Height}" : null];
        var environment = await CoreWebView2Environment.CreateAsync(null, Options.IsInPrivateMode ? null : Options.UserDataFolder,
            new CoreWebView2EnvironmentOptions { AdditionalBrowserArguments = string.Join(' ', arguments.Where(a => a is not null)) });
        _controller = await environment.CreateCoreWebView2ControllerAsync(TryGetPlatformHandle()?.Handle ?? IntPtr.Zero);
        WebView = _controller.CoreWebView2;
        WebView.Settings.IsScriptEnabled = Options.IsScriptEnabled;
        WebView.Settings.IsWebMessageEnabled = Options.IsWebMessageEnabled;
        foreach (var script in Options.InjectScripts ?? [])
        {
            await WebView.AddScriptToExecuteOnDocumentCreatedAsync(script);
        }

        OnWebViewInitialized();
    }

    /// <summary>
    /// Called once the WebView exists and the options' scripts are added.
    /// </summary>
    protected virtual void OnWebViewInitialized()
    {
    }

    protected override void OnClosed(EventArgs e)
    {
        _closed.Cancel();
        _controller?.Close();
        base.OnClosed(e);
    }
}
