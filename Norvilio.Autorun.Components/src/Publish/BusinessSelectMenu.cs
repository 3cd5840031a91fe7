/*
 * Code-behind for a component that picks one business scope with two-way binding through
 * SelectedItem and SelectedItemChanged, raising the change callback only when the chosen scope
 * differs.
 */
using Norvilio.AI;
using Norvilio.Autorun.Matrix.Accounts;
using Norvilio.Autorun.Matrix.Generation.Topics;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Publish
{
public partial class BusinessSelectMenu
{
    [Inject] private BusinessScopeManager State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    [Parameter] public string? Class { get; set; } = null;
    [Parameter] public BusinessScope? SelectedItem { get; set; }
    [Parameter] public EventCallback<BusinessScope> SelectedItemChanged { get; set; }

    Task SelectedFlowChanged(BusinessScope biz)
    {
        // Scopes are compared by Id, not by reference, so re-picking the current scope raises
        // nothing; with no current selection, any pick counts as a change.
        if (SelectedItem?.Id == biz.Id) return Task.CompletedTask;
        // The local value is set before the callback, so the component holds the new pick even if
        // the parent does not bind back.
        this.SelectedItem = biz;
        return SelectedItemChanged.InvokeAsync(biz);
    }
}
}
