/*
 * Supplies a paged, sortable grid of a flow's intercept-source conversion rate stats and lets a
 * source be disabled. The items provider built in OnInitialized turns the grid's sort state into a
 * stats ordering and fetches a page from the flow. Disabling goes through the flow, then refreshes
 * the grid so the provider runs again.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Filled;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class ContactInterceptSourceStatsView : ComponentBase
{
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    [Parameter] public Autoflow Flow { get; set; } = null!;

    FluentDataGrid<AutoflowInterceptSourceConversionRate> DataGrid = null!;
    GridItemsProvider<AutoflowInterceptSourceConversionRate> ItemsProvider = null!;

    private async Task Disable(AutoflowInterceptSourceConversionRate item)
    {
        await Flow.DisableInterceptSourceAsync(item.Source.Id);
        // Refreshing re-runs ItemsProvider, so the grid reloads its rows after the source is
        // disabled.
        await DataGrid.RefreshDataAsync();
    }

    protected override void OnInitialized()
    {
        ItemsProvider = async req =>
        {
            var conversionRateStatOrderBy = ConversionRateStatOrderBy.ConversionRate;
            var descending = true;
            // With no sort column chosen, rows come ordered by conversion rate, highest first.
            if (req.GetSortByProperties().Count > 0)
            {
                // Only the first sort column counts, and unknown property names fall back to
                // conversion rate.
                conversionRateStatOrderBy = req.GetSortByProperties().First().PropertyName switch
                {
                    "ConversionRate" => ConversionRateStatOrderBy.ConversionRate,
                    "Total" => ConversionRateStatOrderBy.Total,
                    "Allow" => ConversionRateStatOrderBy.Allow,
                    "Deny" => ConversionRateStatOrderBy.Deny,
                    _ => ConversionRateStatOrderBy.ConversionRate
                };
                descending = req.GetSortByProperties().First().Direction == DataGridSortDirection.Descending;
            }
            // Each page asks for 30 rows from the grid's start index, whatever count the request
            // holds.
            var rates = await Flow.GetInterceptSourceConversionRateStatsAsync(conversionRateStatOrderBy, descending, req.StartIndex, 30, req.CancellationToken);
            return GridItemsProviderResult.From(rates, rates.Count);
        };
    }
}
