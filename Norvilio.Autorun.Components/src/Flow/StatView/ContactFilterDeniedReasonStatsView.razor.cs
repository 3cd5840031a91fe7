/*
 * Lists a flow's filter-denied-reason statistics for one target role in a FluentDataGrid. Rows are
 * loaded through an items provider that is built once in OnInitialized.
 */
using System.Linq.Expressions;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Omni;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class ContactFilterDeniedReasonStatsView : ComponentBase
{
    [Parameter, EditorRequired] public Autoflow Flow { get; set; }

    [Parameter, EditorRequired] public TargetRole TargetRole { get; set; }

    private FluentDataGrid<AutoflowFilterDeniedReasonStatItem> DataGrid;
    private GridItemsProvider<AutoflowFilterDeniedReasonStatItem> ItemsProvider;

    protected override void OnInitialized()
    {
        // Each grid request fetches the stats again. When no sort column is set, null is passed
        // instead of the request's sorter. The total count reported is the size of the returned
        // list.
        ItemsProvider = async req =>
        {
            var items = await Flow.GetFilterDeniedReasonStatsAsync(TargetRole,
                req.GetSortByProperties().Count == 0 ? null : req.ApplySorting, req.CancellationToken);
            return GridItemsProviderResult.From(items, items.Count);
        };
    }

    [Inject] private IDialogService DialogService { get; set; }

    [Inject] private IStringLocalizer Localizer { get; set; }
}
