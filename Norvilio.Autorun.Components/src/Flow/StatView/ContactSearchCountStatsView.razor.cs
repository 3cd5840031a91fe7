/*
 * Supplies a Fluent UI data grid with an Autoflow's search statistics, either per country or per
 * language depending on the Country parameter. OnInitialized builds the items provider that the
 * grid calls on each load. The provider passes the grid's sort on only when one is set, and
 * returns the whole list as one page.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;


namespace Norvilio.Autorun.Components.Flow.StatView
{
    public partial class ContactSearchCountStatsView
    {
        [Parameter]
        public Autoflow Flow { get; set; } = null!;
        [Parameter]
        public bool Country { get; set; }
        FluentDataGrid<AutoflowSearchCountStatItem> DataGrid = null!;
        GridItemsProvider<AutoflowSearchCountStatItem> ItemsProvider = null!;
        protected override void OnInitialized()
        {
            ItemsProvider = async req =>
            {
                // Country is read inside the lambda, so a changed value takes effect on the next
                // grid load.
                if (Country)
                {
                    // When no sort column is chosen, null goes to the flow instead of the
                    // ApplySorting delegate.
                    var list = await Flow.GetSearchCountryStatsAsync(req.GetSortByProperties().Count == 0 ? null : req.ApplySorting, req.CancellationToken);
                    return GridItemsProviderResult.From(list, list.Count);
                }
                else
                {
                    var list = await Flow.GetSearchLanguageStatsAsync(req.GetSortByProperties().Count == 0 ? null : req.ApplySorting, req.CancellationToken);
                    return GridItemsProviderResult.From(list, list.Count);
                }
            };
        }
        [Inject]
        private IDialogService DialogService { get; set; } = null!;
        [Inject]
        private IStringLocalizer Localizer { get; set; } = null!;
    }
}
