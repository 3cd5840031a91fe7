/*
 * Supplies a Fluent UI data grid with an Autoflow's search-operation conversion rates, through an
 * items provider set up in OnInitialized.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;


namespace Norvilio.Autorun.Components.Flow.StatView
{
    public partial class ContactSearchOperationStatsView
    {
        [Parameter]
        public Autoflow Flow { get; set; } = null!;
        FluentDataGrid<AutoflowSearchOperationConversionRate> DataGrid = null!;
        GridItemsProvider<AutoflowSearchOperationConversionRate> ItemsProvider = null!;
        protected override void OnInitialized()
        {
            ItemsProvider = async req =>
            {
                // Null is passed when the grid has no sort column; otherwise the grid's
                // ApplySorting delegate is passed on.
                var list = await Flow.GetSearchOperationStatsAsync(req.GetSortByProperties().Count == 0 ? null : req.ApplySorting, req.CancellationToken);
                // The list length is given as the total, and the request's StartIndex and Count
                // are not applied, so every row comes back in one page.
                return GridItemsProviderResult.From(list, list.Count);
            };
        }
        [Inject]
        private IDialogService DialogService { get; set; } = null!;
        [Inject]
        private IStringLocalizer Localizer { get; set; } = null!;
    }
}
