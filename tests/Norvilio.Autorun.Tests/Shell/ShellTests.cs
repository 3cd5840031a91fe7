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
        Func<string, Task<string>> script = js => ((BrowserWindow)app.MainWindow).WebView.ExecuteScriptAsync(js);
        try
        {
            // The first page, then a click on its maximize button, which the window follows.
            Assert.Contains("window-control-bar", await WaitForAsync(() => script("document.querySelector('app').innerHTML"), r => r.Contains("window-control-bar")));
            await script("document.querySelectorAll('.window-control-bar fluent-button')[1].click()");
            Assert.Equal(WindowState.Maximized, await WaitForAsync(
                () => Task.FromResult(Dispatcher.UIThread.Invoke(() => app.MainWindow.WindowState)), s => s == WindowState.Maximized));
        }
        finally
        {
            Dispatcher.UIThread.Invoke(() => app.MainWindow?.Close());
        }
        Assert.True(run.Join(TimeSpan.FromSeconds(30)));
    }

    private static async Task<T> WaitForAsync<T>(Func<Task<T>> read, Func<T, bool> done)
    {
        var value = default(T);
        for (var i = 0; i < 120; i++)
        {
            // Before the WebView exists, or while the page navigates, a read fails: the next round reads again.
            try { if (done(value = await read())) break; } catch { }
            await Task.Delay(500);
        }
        return value!;
    }
}
