/*
 * Keeps a two-way bound flow selection in step with the injected manager's flow list, and creates
 * new flows. A watch on the list resets a missing or stale selection to the first flow, and adding
 * opens a modal dialog and selects the flow it returns.
 */
using Norvilio.MatrixFramework.Flow;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowListView : StateComponentBase
{
    [Parameter]
    public Autoflow SelectedItem { get; set; }

    [Parameter]
    public EventCallback<Autoflow> SelectedItemChanged { get; set; }

    [Parameter]
    public string Class { get; set; }

    protected override void OnInitialized()
    {
        Watch(State, x => x.Flows, x =>
        {
            // A selection still in the list is kept, and only a null or removed one is replaced:
            // removing the selected second of three flows selects the first.
            if (SelectedItem == null || !State.Flows.Contains(SelectedItem))
            {
                var previous = SelectedItem;
                SelectedItem = State.Flows.FirstOrDefault();
                if (SelectedItem != previous)
                {
                    // Any change of selection raises the event, including an emptied list clearing it,
                    // so the parent stays in step.
                    SelectedItemChanged.InvokeAsync(SelectedItem);
                }
            }
        }, ChangeTrackingScope.Growth);
    }
    
    /// <summary>
    /// Opens the create dialog and selects the flow it created.
    /// </summary>
    private async Task Add()
    {
        var result = await DialogService.ShowDialogAsync<AutoflowCreateDailog>(options =>
        {
            options.Header.Title = "创建运营流程";
            options.Modal = true;
            options.Width = "800px";
        });
        // A cancelled dialog, or a result that isn't an Autoflow, leaves the selection unchanged.
        if (!result.Cancelled && result.GetValue<Autoflow>() is { } flow)
            await Select(flow);
    }

    private Task Select(Autoflow autoflow)
    {
        // Unlike the watch, this notifies the parent even when the same flow is chosen again.
        SelectedItem = autoflow;
        return SelectedItemChanged.InvokeAsync(SelectedItem);
    }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private AutoflowManager State { get; set; }
    
    [Inject]
    private IStringLocalizer Localizer { get; set; }

}
