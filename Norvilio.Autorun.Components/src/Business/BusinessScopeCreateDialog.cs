/*
 * Collects a name, optional type and description for a new business scope. Optimize asks the AI
 * service to rewrite the description into a pending suggestion, and Apply copies that suggestion
 * over the description. Confirm creates the scope, closes the dialog with it and opens its page;
 * both calls treat a missing type as B2C.
 */
namespace Norvilio.Autorun.Components.Business;

using System.Linq.Expressions;
using Norvilio.AI;
using Norvilio.MatrixFramework.Business;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

public partial class BusinessScopeCreateDialog : ComponentBase
{
    [CascadingParameter]
    public required Microsoft.FluentUI.AspNetCore.Components.IDialogInstance DialogInstance { get; set; }

    string? Description;

    string Name;

    BusinessType? Type;

    string? OptimizeDescription;

    bool Optimizing = false;

    void Apply()
    {
        // A missing or blank suggestion leaves the current description untouched.
        if (string.IsNullOrWhiteSpace(OptimizeDescription))
        {
            return;
        }

        Description = OptimizeDescription;
        OptimizeDescription = null;
    }

    /// <summary>
    /// Asks the AI for a clearer description of the business; it is shown to apply or not.
    /// </summary>
    async Task Optimize()
    {
        Optimizing = true;
        try
        {
            // The cast maps BusinessType to BusinessMode by underlying numeric value.
            OptimizeDescription = (await AI.OptimizeBusinessDescriptionAsync(new BusinessDescriptionOptimizeRequest
            {
                TopicDescription = Description!,
                BusinessMode = (BusinessMode)(Type ?? BusinessType.B2C),
            }, default)).Value;
        }
        finally
        {
            // Runs even when the AI call throws, so Optimizing is cleared either way.
            Optimizing = false;
        }
    }

    /// <summary>
    /// Creates the business (a consumer one unless a type is picked) and opens it.
    /// </summary>
    async Task Confirm()
    {
        var business = await State.CreateAsync(Name.Trim(), Type ?? BusinessType.B2C, Description!.Trim());
        // The created business becomes the dialog's result before navigation leaves the page.
        await DialogInstance.CloseAsync(business);
        Navigation.NavigateTo($"/business/{business.Id}");
    }

    [Inject]
    NavigationManager Navigation { get; init; } = null!;
    [Inject]
    BusinessScopeManager State { get; init; } = null!;
    [Inject]
    IAIService AI { get; init; } = null!;
    [Inject]
    IStringLocalizer Localizer { get; init; } = null!;
}
