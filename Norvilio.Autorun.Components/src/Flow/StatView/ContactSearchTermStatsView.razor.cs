/*
 * Feeds a Fluent UI data grid with search-term conversion rate statistics from the bound flow,
 * passing the grid's sort request through when one is set; disabling a term reloads the grid.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class ContactSearchTermStatsView
{
    protected override void OnInitialized()
    {
        ItemsProvider = async req =>
        {
            // Passes null instead of ApplySorting when the grid requests no sort columns.
            var data = await Flow.GetSearchTermConversionRateStatsAsync(req.GetSortByProperties().Count == 0 ? null : req.ApplySorting, cancellationToken: req.CancellationToken);
            // The total equals the fetched list's length, so every row arrives in one result.
            return GridItemsProviderResult.From(data, data.Count);
        };
    }
    /// <summary>The term is searched no more; the list shows it disabled.</summary>
    private async Task Disable(AutoflowSearchTermConversionRate item)
    {
        await item.SearchTerm.DisableAsync();
        // Makes the grid call ItemsProvider again so the disabled term shows its new state.
        await DataGrid.RefreshDataAsync();
    }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
    [Parameter]
    public Autoflow Flow { get; set; } = null!;
    private FluentDataGrid<AutoflowSearchTermConversionRate> DataGrid = null!;
    private GridItemsProvider<AutoflowSearchTermConversionRate> ItemsProvider = null!;
}
