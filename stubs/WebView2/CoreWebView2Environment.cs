// Stands in for Microsoft.Web.WebView2.Core.CoreWebView2Environment of the WebView2 runtime (Windows only):
// one Debian chromium per user-data folder (environments made for a folder whose chromium runs share it), started
// through PuppeteerSharp.
// WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS (as with the real runtime) adds flags; "--headless" there runs it without a window.
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2EnvironmentOptions
{
    public string? AdditionalBrowserArguments { get; set; }
}

public class CoreWebView2Environment
{
    private static readonly Dictionary<string, Task<CoreWebView2Environment>> Running = [];
    private readonly IBrowser _browser;
    private bool _initialPageTaken;

    private CoreWebView2Environment(IBrowser browser) => _browser = browser;

    public static Task<CoreWebView2Environment> CreateAsync(string? browserExecutableFolder = null, string? userDataFolder = null, CoreWebView2EnvironmentOptions? options = null)
    {
        if (userDataFolder is null)
        {
            return LaunchAsync(browserExecutableFolder, null, options);
        }

        lock (Running)
        {
            var key = Path.GetFullPath(userDataFolder);
            if (!Running.TryGetValue(key, out var environment) || environment.IsFaulted)
            {
                Running[key] = environment = LaunchAsync(browserExecutableFolder, userDataFolder, options);
                _ = environment.ContinueWith(x => x.Result._browser.Disconnected += (_, _) =>
                {
                    lock (Running) Running.Remove(key);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }

            return environment;
        }
    }

    private static async Task<CoreWebView2Environment> LaunchAsync(string? browserExecutableFolder, string? userDataFolder, CoreWebView2EnvironmentOptions? options)
    {
        var args = $"{Environment.GetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS")} {options?.AdditionalBrowserArguments}"
            .Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        var headless = args.RemoveAll(a => a.StartsWith("--headless")) > 0;
        args.AddRange(["--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--disable-sync", "--no-first-run", "--disable-quic", "--remote-debugging-pipe"]);

        var browser = await Puppeteer.LaunchAsync(new LaunchOptions
        {
            ExecutablePath = Path.Combine(browserExecutableFolder ?? "/usr/bin", "chromium"),
            Headless = headless,
            UserDataDir = userDataFolder is null ? null : Path.Combine(userDataFolder, "EBWebView"),
            DefaultViewport = null,
            Args = [.. args],
            // Over a pipe (also beside a --remote-debugging-port of the flags), chromium ends with the process that
            // started it, however that process ends.
            Pipe = true,
        });
        return new CoreWebView2Environment(browser);
    }

    public async Task<CoreWebView2Controller> CreateCoreWebView2ControllerAsync(IntPtr parentWindow)
    {
        var pages = await _browser.PagesAsync();
        var page = !_initialPageTaken && pages.Length > 0 ? pages[0] : await _browser.NewPageAsync();
        _initialPageTaken = true;
        var webView = new CoreWebView2(this, page);
        await webView.InitializeAsync();
        return new CoreWebView2Controller(webView);
    }

    public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream? content, int statusCode, string reasonPhrase, string headers)
        => new(content, statusCode, reasonPhrase, headers);

    internal async Task CloseAsync(IPage page)
    {
        await page.CloseAsync();
        if ((await _browser.PagesAsync()).Length == 0)
        {
            await _browser.CloseAsync();
        }
    }
}

public class CoreWebView2Controller
{
    internal CoreWebView2Controller(CoreWebView2 webView) => CoreWebView2 = webView;

    public CoreWebView2 CoreWebView2 { get; }

    public void Close() => _ = CoreWebView2.Environment.CloseAsync(CoreWebView2.Page);
}
