using System.Text.RegularExpressions;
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
