using Avalonia.Controls;
using Avalonia.Threading;
using Lantern;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.Components;
using Norvilio.Identity;

namespace Norvilio.Autorun.Tests.Shell;

public class ShellTests
{
    /// <summary>
    /// Starts the shell as Program does (headless chromium, Avalonia on the display xvfb-run gives) and reads the first page.
    /// </summary>
    [Fact]
    public async Task ShellRendersTheFirstPageInChromium()
    {
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--headless");
        var configuration = HybridConfiguration.GetConfiguration("autorun", [$"--SystemDataFolder={Directory.CreateTempSubdirectory().FullName}"]);
        var builder = AppServiceCollectionExtensions.UseHybridApp(LanternAppBuilder.CreateDefault([]), configuration);
        builder.Services.AddLogging().AddIdentityClient(auth => auth.BaseAddress = configuration.ServerAddress);
        var app = builder.Build(ShutdownMode.OnMainWindowClose);
        var run = new Thread(app.Run);
        run.Start();

        var text = "";
        for (var i = 0; i < 120 && !text.Contains("window-control-bar"); i++)
        {
            await Task.Delay(500);
            var window = app.MainWindow as BrowserWindow;
            var webView = window is null ? null : await Dispatcher.UIThread.InvokeAsync(() => window.WebView);
            // A script sent while the page navigates fails; the next round asks again.
            try { text = await webView!.ExecuteScriptAsync("document.querySelector('app').innerHTML"); } catch { }
        }
        Assert.Contains("window-control-bar", text);

        Dispatcher.UIThread.Invoke(() => app.MainWindow.Close());
        Assert.True(run.Join(TimeSpan.FromSeconds(30)));
    }
}
