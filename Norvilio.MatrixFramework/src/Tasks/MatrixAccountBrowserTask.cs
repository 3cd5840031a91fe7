using Lantern.AsService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Norvilio.MatrixFramework.Browser;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// An account task done in the account's browser environment.
/// </summary>
public abstract class MatrixAccountBrowserTask(MatrixAccount account) : MatrixAccountTask(account)
{
    public MatrixBrowser Browser => Account.Browser ?? throw new InvalidOperationException("账号未绑定浏览器环境");

    /// <summary>
    /// The page of the environment, once TryOpenBrowserAsync opened it.
    /// </summary>
    public BrowserSimulator? Simulator { get; private set; }

    public IStringLocalizer? Localizer => Services.GetService<IStringLocalizer>();

    /// <summary>
    /// Opens the environment's window (or takes the open one) and returns its page.
    /// </summary>
    public async Task<BrowserSimulator> TryOpenBrowserAsync()
        => Simulator ??= await Browser.OpenSimulatorAsync(Cancellation).ConfigureAwait(false);
}
