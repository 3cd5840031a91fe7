using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Automation;

public abstract partial class SocialAccountBrowserTask
{
    /// <summary>
    /// Opens the account's page and creates the platform's simulator on it.
    /// </summary>
    protected async Task<SocialSdk.Automation.ISocialSimulator> OpenSimulatorAsync()
    {
        await TryOpenBrowserAsync().ConfigureAwait(false);
        return CreateSimulator();
    }

    /// <summary>
    /// The signed-in user (or null: signed out). On a platform with a web API client (TikTok, X) the page goes to
    /// the platform's home page and the user is read from it, or else asked from the API with the account's
    /// cookies; elsewhere the platform's simulator tells.
    /// </summary>
    protected async Task<UnofficialUserInfo?> GetLoginUserAsync()
    {
        if (Account.Platform.Id is not (SocialPlatformId.TikTok or SocialPlatformId.X))
        {
            return await (await OpenSimulatorAsync().ConfigureAwait(false)).GetLoginUserAsync(Cancellation).ConfigureAwait(false);
        }

        await (await TryOpenBrowserAsync().ConfigureAwait(false)).NavigateAsync(MatrixBrowser.GetHomeUrl(Account.Platform)!, Cancellation).ConfigureAwait(false);
        var api = Services.GetRequiredService<UnofficialApiClientFactory>()
            .Create(Account.Platform.Id, Browser.Proxy is { } proxy ? Account.State.ProxyCore.GetProxyServer(proxy) : null);
        return await GetUserInfoAsync(api).ConfigureAwait(false);
    }

    /// <summary>
    /// Takes the signed-in user (or null: signed out) into the account and saves it.
    /// </summary>
    protected Task UpdateAccountAsync(UnofficialUserInfo? user) => Account.State.UpdateAsync(Account, account =>
    {
        if (user == null)
        {
            account.LoginStatus = account.LoginStatus == SocialLoginStatus.LoggedIn ? SocialLoginStatus.Expired : SocialLoginStatus.Initial;
            return;
        }

        account.LoginStatus = SocialLoginStatus.LoggedIn;
        account.RawId ??= user.Id.ToString();
        account.Username = user.Username ?? account.Username;
        account.Name = user.Name ?? account.Name;
        account.AvatarUrl = string.IsNullOrEmpty(user.AvatarUrl) ? account.AvatarUrl : user.AvatarUrl;
    }, Cancellation);

    /// <summary>
    /// Keeps the page's language (the html lang attribute) with the account's data.
    /// </summary>
    private Task SetLanuageAsync(IUnofficialApiClient api, string html)
    {
        var match = Regex.Match(html, "<html[^>]*\\blang=\"([^\"]+)\"", RegexOptions.IgnoreCase);
        if (match.Success)
        {
            Account.ExtensionData["language"] = match.Groups[1].Value;
        }

        return Task.CompletedTask;
    }
}
