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
            AdditionalBrowserArguments = Proxy is null ? null : $"--proxy-server={Proxy.ToAddressString()}",
        }).ConfigureAwait(false);
        var controller = await environment.CreateCoreWebView2ControllerAsync(IntPtr.Zero).ConfigureAwait(false);
        return new BrowserSimulator(controller.CoreWebView2);
    }

    public void Screenshot() => _ = ScreenshotAsync();

    /// <summary>
    /// Saves an image of the tasks' page as the environment's screenshot; nothing when no task
    /// opened it.
    /// </summary>
    public async Task ScreenshotAsync(CancellationToken cancellationToken = default)
    {
        if (_simulator is not { IsCompletedSuccessfully: true } simulator)
        {
            return;
        }

        Directory.CreateDirectory(State.Options.ScreenshotDirectory);
        await using (var file = File.Create(ScreenshotPath))
        {
            await simulator.Result.WebView.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, file).ConfigureAwait(false);
        }

        await State.UpdateAsync(this, x => x.ScreenshotAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), cancellationToken)
            .ConfigureAwait(false);
    }
}
