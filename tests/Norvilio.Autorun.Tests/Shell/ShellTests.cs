using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Lantern;

namespace Norvilio.Autorun.Tests.Shell;

[Collection("browser")]
public class ShellTests
{
    /// <summary>
    /// Starts the program through Program.Main (headless chromium, Avalonia on the display xvfb-run gives) and reads the first page.
    /// </summary>
    [Fact]
    public async Task ShellRendersTheFirstPageInChromium()
    {
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--headless");
        var run = new Thread(() => Program.Main([$"--SystemDataFolder={Directory.CreateTempSubdirectory().FullName}"]));
        run.Start();
        Window MainWindow() => ((IClassicDesktopStyleApplicationLifetime)Avalonia.Application.Current!.ApplicationLifetime!).MainWindow!;
        // Dispatcher.UIThread belongs to the thread that touches it first: Program's, once its application exists.
        Func<string, Task<string>> script = js => Avalonia.Application.Current == null ? throw new InvalidOperationException()
            : Dispatcher.UIThread.Invoke(() => (BrowserWindow)MainWindow()).WebView.ExecuteScriptAsync(js);
        try
        {
            // The first page, then a click on its maximize button, which the window follows.
            Assert.Contains("window-control-bar", await WaitForAsync(() => script("document.querySelector('app').innerHTML"), r => r.Contains("window-control-bar")));
            await script("document.querySelectorAll('.window-control-bar fluent-button')[1].click()");
            Assert.Equal(WindowState.Maximized, await WaitForAsync(
                () => Task.FromResult(Dispatcher.UIThread.Invoke(() => MainWindow().WindowState)), s => s == WindowState.Maximized));
        }
        finally
        {
            Dispatcher.UIThread.Invoke(() => MainWindow().Close());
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
