using Lantern.AsService;
using Microsoft.Web.WebView2.Core;

namespace Norvilio.MatrixFramework.Browser;

public partial class MatrixBrowser
{
    private Task<BrowserSimulator>? _simulator;

    /// <summary>
    /// The page the account tasks drive in this environment (through its proxy): a page of its
    /// own beside any open window, kept for the next task.
    /// </summary>
    public async Task<BrowserSimulator> OpenSimulatorAsync(CancellationToken cancellationToken = default)
    {
        Task<BrowserSimulator> simulator;
        lock (this)
        {
            simulator = _simulator is null or { IsFaulted: true } ? _simulator = CreateSimulatorAsync() : _simulator;
        }

        return await simulator.WaitAsync(cancellationToken).ConfigureAwait(false);
    }

    private async Task<BrowserSimulator> CreateSimulatorAsync()
    {
        var environment = await CoreWebView2Environment.CreateAsync(null, UserDataFolder, new CoreWebView2EnvironmentOptions
        {
            AdditionalBrowserArguments = Proxy is null ? null : $"--proxy-server={State.ProxyCore.GetProxyServer(Proxy)}",
        }).ConfigureAwait(false);
        var controller = await environment.CreateCoreWebView2ControllerAsync(IntPtr.Zero).ConfigureAwait(false);
        return new BrowserSimulator(controller.CoreWebView2);
    }

    /// <summary>
    /// The tasks' page once it is open.
    /// </summary>
    private CoreWebView2? TasksPage => _simulator is { IsCompletedSuccessfully: true } simulator ? simulator.Result.WebView : null;
}
