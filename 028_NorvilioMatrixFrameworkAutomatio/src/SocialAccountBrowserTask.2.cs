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
    /// Takes the signed-in user (or null: signed out) into the account.
    /// </summary>
    protected void UpdateAccount(UnofficialUserInfo? user)
    {
        if (user == null)
        {
            Account.LoginStatus = Account.LoginStatus == SocialLoginStatus.LoggedIn ? SocialLoginStatus.Expired : SocialLoginStatus.Initial;
        }
        else
        {
            Account.LoginStatus = SocialLoginStatus.LoggedIn;
            Account.RawId ??= user.Id.ToString();
            Account.Username = user.Username ?? Account.Username;
            Account.Name = user.Name ?? Account.Name;
            Account.AvatarUrl = string.IsNullOrEmpty(user.AvatarUrl) ? Account.AvatarUrl : user.AvatarUrl;
        }

        Account.AcceptChanges();
    }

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
