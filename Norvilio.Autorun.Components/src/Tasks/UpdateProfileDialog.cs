/*
 * A Blazor dialog that collects a set of logged-in accounts and optional name and bio changes,
 * then hands them to the shared task state as one task and closes. Accounts are added through an
 * account-selection dialog, and can be removed one at a time or cleared. The Disable property
 * gates submission on the current selection and inputs. Publish reads the SetName and SetBio
 * toggles so that only the enabled fields are passed on.
 */
using System.Linq;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Identity;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Tasks;

public partial class UpdateProfileDialog : ComponentBase
{
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; }

    [Inject] private NavigationManager Navigation { get; set; }

    [Inject] private MatrixState Matrix { get; set; }

    [Inject] private AuthState Auth { get; set; }

    [Inject] private ILanternApp App { get; set; }

    [Inject] private IDialogService DialogService { get; set; }

    [Inject] private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// A set, so picking an account that is already selected does not add it twice; this depends on
    /// how MatrixAccount defines equality.
    /// </summary>
    private HashSet<MatrixAccount> SelectedAccounts = [];

    private bool SetName = false;
    private bool SetBio = false;

    private string Name;
    private string FirstName;
    private string LastName;
    private string Bio;
    private int SuffixCount = 0;

    private List<string> Errors = [];

    /// <summary>
    /// True while the input is incomplete. Instagram and TikTok need Name, and Facebook needs
    /// FirstName and LastName, so a mix such as Instagram plus Facebook needs all three. Other
    /// platforms add no name requirement here.
    /// </summary>
    private bool Disable
    {
        get
        {
            if (SelectedAccounts.Count == 0)
                return true;
            if (!SetName && !SetBio)
                return true;
            if (SetBio && string.IsNullOrWhiteSpace(Bio))
                return true;
            if (SetName)
            {
                if (SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.Instagram || x.Platform.Id == SocialPlatformId.TikTok))
                {
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        return true;
                    }
                }

                if (SelectedAccounts.Any(x => x.Platform.Id == SocialPlatformId.Facebook))
                {
                    if (string.IsNullOrWhiteSpace(FirstName) || string.IsNullOrWhiteSpace(LastName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Adds the picked signed-in accounts to the selection.
    /// </summary>
    private async Task SelectAccount()
    {
        var accounts = await DialogService.SelectAccountsAsync("选择账号", new AccountSelectDialogOptions
        {
            LoginStatus = SocialLoginStatus.LoggedIn,
            DisableLoginStatusSelect = true,
        });
        // A null result leaves the current selection unchanged.
        if (accounts != null)
        {
            SelectedAccounts.UnionWith(accounts);
        }
    }

    /// <summary>
    /// Starts one profile change per account (as one batch) and closes the dialog.
    /// </summary>
    private Task Publish()
    {
        // Fields whose toggle is off are sent as null; for example, with SetName false and SetBio
        // true only Bio is set. SuffixCount is passed through as NameSuffixBits.
        var task = new UpdateProfileParameters
        {
            Accounts = SelectedAccounts,
            Name = SetName ? Name : null,
            FirstName = SetName ? FirstName : null,
            LastName = SetName ? LastName : null,
            Bio = SetBio ? Bio : null,
            NameSuffixBits = SuffixCount,
        }.CreateTask();
        // CreateTask may return null; in that case nothing runs, but the dialog still closes.
        if (task != null)
        {
            Matrix.TaskState.Execute(task);
        }

        return DialogInstance.CloseAsync();
    }

    private void ClearAccount()
        => SelectedAccounts.Clear();

    private void RemoveAccount(MatrixAccount account)
        => SelectedAccounts.Remove(account);
}
