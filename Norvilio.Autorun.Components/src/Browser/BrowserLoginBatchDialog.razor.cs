/*
 * Dialog body for logging in several accounts at once. Confirm starts a login task for each
 * selected account without API authorization, then closes the dialog with the same list as its
 * result.
 */
using Microsoft.AspNetCore.Components;
using Norvilio.Autorun;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.ServiceModel;
using Norvilio.SocialSdk;
using Norvilio.Tracer;

using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Browser;

partial class BrowserLoginBatchDialog
{
    [Inject] MatrixState Matrix { get; set; } = null!;

    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;

    [Parameter]
    public AccountSelectDialogOptions Content { get; set; } = null!;

    /// <summary>
    /// If the list is empty, no logins start and the dialog still closes with the empty list.
    /// </summary>
    List<MatrixAccount> SelectedItems = new();

    private Task Confirm()
    {
        foreach (var account in SelectedItems)
        {
            // Anything the call returns is discarded, so the dialog closes right after the logins
            // are started.
            account.ExecuteLoginTask(false);
        }
        return DialogInstance.CloseAsync(SelectedItems);
    }
}
