using System.Collections.Concurrent;
using Microsoft.Web.WebView2.Core;

namespace Lantern.AsService;

/// <summary>
/// Options of one pool: the user-data folder of its browser and how the browser is set up.
/// </summary>
public class BrowserSimulatorPoolOptions
{
    public string? UserDataFolder { get; set; }

    public Action<BrowserWindowOptions>? WindowOptions { get; set; }
}

/// <summary>
/// Pages of one browser, driven from code and shared: a rented page is used by one caller until it
/// is returned, then handed out again. The browser starts with the first rental.
/// </summary>
public class BrowserSimulatorPool
{
    private readonly ConcurrentBag<BrowserSimulator> _idle = [];
    private readonly Lazy<Task<CoreWebView2Environment>> _environment;

    public BrowserSimulatorPool(Action<BrowserSimulatorPoolOptions> configure)
    {
        _environment = new(() => CreateEnvironmentAsync(configure));
    }

    public async Task<BrowserSimulator> RentAsync(CancellationToken cancellationToken)
    {
        if (_idle.TryTake(out var simulator))
        {
            return simulator;
        }

        var environment = await _environment.Value.WaitAsync(cancellationToken).ConfigureAwait(false);
        var controller = await environment.CreateCoreWebView2ControllerAsync(IntPtr.Zero).ConfigureAwait(false);
        return new BrowserSimulator(controller.CoreWebView2);
    }

    public void Return(BrowserSimulator simulator) => _idle.Add(simulator);

    private static Task<CoreWebView2Environment> CreateEnvironmentAsync(Action<BrowserSimulatorPoolOptions> configure)
    {
        var options = new BrowserSimulatorPoolOptions();
        configure(options);
        var window = new BrowserWindowOptions { UserDataFolder = options.UserDataFolder };
        options.WindowOptions?.Invoke(window);

        // The same flags as a BrowserWindow with these options.
        string?[] arguments = [
            window.IsWebSecurityDisabled ? "--disable-web-security" : null,
            window.IsMuted ? "--mute-audio" : null,
            window.IsGpuDisabled ? "--disable-gpu" : null,
            window.Width > 0 && window.Height > 0 ? $"--window-size={window.Width},{window.Height}" : null];
        return CoreWebView2Environment.CreateAsync(null, window.IsInPrivateMode ? null : window.UserDataFolder,
            new CoreWebView2EnvironmentOptions { AdditionalBrowserArguments = string.Join(' ', arguments.Where(a => a is not null)) });
    }
}
