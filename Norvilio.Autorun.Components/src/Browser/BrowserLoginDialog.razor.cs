/*
 * Dialog body for logging in a single account. Confirm starts the account's login task, passing
 * whether API authorization was requested, then closes the dialog with no result.
 */
using Microsoft.AspNetCore.Components;

using Norvilio.Autorun;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.ServiceModel;
using Norvilio.Tracer;
using Norvilio.Notifications;

using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Browser;

partial class BrowserLoginDialog
{
    [Inject] MatrixState Autom { get; set; } = null!;

    /// <summary>
    /// This defaults to false, so the login runs without API authorization unless the flag is set
    /// before Confirm.
    /// </summary>
    bool AuthorizeApi;

    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;

    [Parameter]
    public MatrixAccount Content { get; set; } = null!;

    private Task Confirm()
    {
        Content.ExecuteLoginTask(AuthorizeApi);
        return DialogInstance.CloseAsync();
    }
}
