using Avalonia.Threading;
using Dispatcher = Avalonia.Threading.Dispatcher;
using Lantern;
using Microsoft.Web.WebView2.Core;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Browser;

/// <summary>
/// The environment's window: a Lantern BrowserWindow on the environment's own user-data folder,
/// going out through its proxy. The screenshot is taken when the user closes it.
/// </summary>
public partial class MatrixBrowser
{
    private BrowserWindow? _window;
    private List<MatrixCookie>? _pendingCookies;

    private sealed class EnvironmentWindow(BrowserWindowOptions options, MatrixBrowser browser, string url) : BrowserWindow(options)
    {
        private bool _closing;

        protected override async void OnWebViewInitialized()
        {
            await browser.SetCookiesAsync(browser._pendingCookies ?? []);
            Navigate(url);
        }

        protected override async void OnClosing(Avalonia.Controls.WindowClosingEventArgs e)
        {
            base.OnClosing(e);
            if (_closing || WebView is null)
                return;
            e.Cancel = true;
            _closing = true;
            await browser.ScreenshotAsync().ConfigureAwait(true);
            Close();
        }
    }

    /// <summary>The platform's home page; null for the virtual platform, which has no site.</summary>
    public static string? GetHomeUrl(SocialPlatform platform) => platform.Id switch
    {
        SocialPlatformId.TikTok => "https://www.tiktok.com/",
        SocialPlatformId.Facebook => "https://www.facebook.com/",
        SocialPlatformId.Instagram => "https://www.instagram.com/",
        SocialPlatformId.X => "https://x.com/",
        SocialPlatformId.Threads => "https://www.threads.net/",
        _ => null,
    };

    /// <summary>
    /// Opens the window (or brings it forward) at the home page of the account's platform.
    /// </summary>
    public Task OpenWindowAsync(MatrixAccount? account = null) => Dispatcher.UIThread.InvokeAsync(() =>
    {
        if (_window is null)
        {
            Directory.CreateDirectory(UserDataFolder);
            var platform = account?.Platform ?? LinkedAccounts.FirstOrDefault()?.Platform;
            _window = new EnvironmentWindow(new BrowserWindowOptions
            {
                Title = Name,
                Icon = State.Options.WindowIcon,
                Width = 1280,
                Height = 800,
                UserDataFolder = UserDataFolder,
                ProxyServer = Proxy is null ? null : State.ProxyCore.GetProxyServer(Proxy),
            }, this, (platform is null ? null : GetHomeUrl(platform)) ?? "about:blank");
            _window.Closed += (_, _) => _window = null;
        }
        _window.Show(true);
    }).GetTask();

    public Task CloseWindowAsync()
        => _window is null ? Task.CompletedTask : Dispatcher.UIThread.InvokeAsync(() => _window?.Close()).GetTask();

    /// <summary>The cookies of the open window for <paramref name="uri"/> (all with none); null when it is not open.</summary>
    public async Task<List<MatrixCookie>?> GetCookiesAsync(string? uri = null, CancellationToken cancellationToken = default)
    {
        if (_window?.WebView is not { } webView)
            return null;

        var cookies = await Dispatcher.UIThread.InvokeAsync(() => webView.CookieManager.GetCookiesAsync(uri ?? string.Empty));
        return cookies.Select(x => new MatrixCookie
        {
            Name = x.Name,
            Value = x.Value,
            Domain = x.Domain,
            Path = x.Path,
            Expires = x.IsSession ? null : (x.Expires - DateTime.UnixEpoch).TotalSeconds,
            HttpOnly = x.IsHttpOnly,
            Secure = x.IsSecure,
        }).ToList();
    }

    /// <summary>Sets the cookies in the open window, or keeps them for when it next opens.</summary>
    public Task SetCookiesAsync(List<MatrixCookie> cookies)
    {
        if (_window?.WebView is not { } webView)
        {
            _pendingCookies = cookies;
            return Task.CompletedTask;
        }

        _pendingCookies = null;
        return Dispatcher.UIThread.InvokeAsync(() =>
        {
            foreach (var cookie in cookies)
            {
                var item = webView.CookieManager.CreateCookie(cookie.Name, cookie.Value, cookie.Domain, cookie.Path);
                item.IsHttpOnly = cookie.HttpOnly;
                item.IsSecure = cookie.Secure;
                if (cookie.Expires is { } expires)
                    item.Expires = DateTime.UnixEpoch.AddSeconds(expires);
                webView.CookieManager.AddOrUpdateCookie(item);
            }
        }).GetTask();
    }

    public void Screenshot() => _ = ScreenshotAsync();

    /// <summary>
    /// Saves a picture of the open window (or else of the tasks' page) as the environment's screenshot.
    /// </summary>
    public async Task ScreenshotAsync(CancellationToken cancellationToken = default)
    {
        var webView = _window?.WebView;
        var page = webView is null ? TasksPage : null;
        if (webView is null && page is null)
            return;

        Directory.CreateDirectory(State.Options.ScreenshotDirectory);
        await using (var file = File.Create(ScreenshotPath))
            await (page?.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, file)
                ?? Dispatcher.UIThread.InvokeAsync(() => webView!.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, file)));
        ScreenshotAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        await State.SaveAsync(this, cancellationToken).ConfigureAwait(false);
    }
}
