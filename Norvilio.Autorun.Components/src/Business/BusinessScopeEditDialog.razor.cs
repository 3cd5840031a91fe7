/*
 * Edits a business scope's name and description in a dialog, keeping working copies in fields
 * until Confirm writes them back. Optimize asks the AI service to rewrite the current description
 * for the scope's business type, and Apply moves that suggestion into the edited text. Confirm
 * saves the trimmed values through the scope itself, then closes the dialog.
 */
using System.Linq.Expressions;
using Norvilio.AI;
using Norvilio.MatrixFramework.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size16;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;

namespace Norvilio.Autorun.Components.Business;

public partial class BusinessScopeEditDialog
{
    [Parameter]
    public BusinessScope Content { get; set; }

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; }

    private string Description;
    private string Name;
    private string OptimizeDescription;
    /// <summary>
    /// True while an AI request is pending; the finally block clears it even when the call throws.
    /// </summary>
    private bool Optimizing;

    protected override void OnInitialized()
    {
        // The inputs bind to these copies, so typing never changes Content.
        Name = Content.Name;
        Description = Content.Description;
    }

    private void Apply()
    {
        // A blank suggestion never replaces the description and stays shown.
        if (string.IsNullOrWhiteSpace(OptimizeDescription))
        {
            return;
        }

        Description = OptimizeDescription;
        // Setting null hides the suggestion and the Apply button, which the markup shows only
        // while this is non-null.
        OptimizeDescription = null;
    }

    private async Task Optimize()
    {
        Optimizing = true;
        try
        {
            // Sends the edited description rather than the saved one, with the business type cast
            // to BusinessMode.
            OptimizeDescription = (await AI.OptimizeBusinessDescriptionAsync(new BusinessDescriptionOptimizeRequest
            {
                TopicDescription = Description,
                BusinessMode = (BusinessMode)Content.BusinessType,
            }, default)).Value;
        }
        finally
        {
            Optimizing = false;
        }
    }

    private async Task Confirm()
    {
        // The dialog closes only after the update completes; if UpdateAsync throws, CloseAsync is
        // never reached.
        await Content.UpdateAsync(Name.Trim(), Description.Trim());
        await DialogInstance.CloseAsync();
    }
}

#pragma warning disable IDE1006
#pragma warning disable CS0414
#pragma warning disable CA1822
public partial class BusinessScopeEditDialog
{
    [Inject]
    private IAIService AI { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
