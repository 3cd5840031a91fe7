/*
 * Dialog body that lists the accounts linked to the passed-in browser and lets one be chosen. The
 * chosen account gets the "active" class, and Confirm closes the dialog with that account as its
 * result.
 */
using Microsoft.AspNetCore.Components;

using Norvilio.Autorun;
using Norvilio.Autorun.Components;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.ServiceModel;
using Norvilio.Tracer;

using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Browser;

partial class BrowserLinkedAccountSelect
{
    private MatrixAccount? SelectedAccount;

    List<MatrixAccount> Accounts = new();

    [Parameter]
    public Norvilio.MatrixFramework.Browser.MatrixBrowser Content { get; set; } = null!;

    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;

    protected override void OnInitialized()
    {
        Accounts = Content.LinkedAccounts;
    }

    private string Active(MatrixAccount account){
        // Accounts are matched by Id, not by reference, and a null selection matches none of them.
        if(SelectedAccount?.Id != account.Id){
            return null!;
        }
        return "active";
    }

    private Task Confirm()
    {
        // Without a selection, Confirm does nothing and the dialog stays open.
        if (SelectedAccount is null)
        {
            return Task.CompletedTask;
        }
        return DialogInstance.CloseAsync(SelectedAccount);
    }
}
