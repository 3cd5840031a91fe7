/*
 * Turns three backend statistics queries into name/value lists for the home view's charts. The
 * lists cover search terms by conversion rate, filter score bands and deny reasons. Each method
 * awaits its query, maps the rows to Item, stores the list in its field and asks for a re-render.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.Home;

public partial class HomeView
{
    private async Task GetSearchStatsAsync(CancellationToken ct = default)
    {
        var json = await Flow.GetSearchTermConversionRateStatsAsync(cancellationToken: ct);
        // Rates are scaled to whole percent by truncation, so 0.257 gives 25. Rows at or below
        // zero are dropped before scaling, and only the 20 highest survive.
        TermFilterStats = json
            .Where(x => x.ConversionRate > 0)
            .Select(x => new Item
            {
                Name = x.SearchTerm.ToDisplayText(),
                Value = (int)(x.ConversionRate * 100)
            })
            .OrderByDescending(x => x.Value)
            .Take(20)
            .ToList();
        // Marshals the re-render onto the component's dispatcher, which is needed because these
        // loaders run under Task.Run.
        await InvokeAsync(StateHasChanged);
    }

    private async Task GetFilterScoreStatsAsync(CancellationToken ct = default)
    {
        var result = await Flow.GetFilterScoreStatsAsync(ct);
        // Band 1 is the highest. Any code other than 1 to 4 is shown as "0 ~ 19".
        FilterScoreStats = result.Select(x => new Item
        {
            Name = x.Range switch
            {
                1 => "85 ~ 100",
                2 => "70 ~ 84",
                3 => "45 ~ 69",
                4 => "20 ~ 44",
                _ => "0 ~ 19"
            },
            Value = x.Count
        }).ToList();
        await InvokeAsync(StateHasChanged);
    }

    private async Task GetFilterDenyStatsAsync(CancellationToken ct = default)
    {
        // B2C scopes query consumer deny reasons, and every other business type queries business
        // ones.
        var result = await Flow.GetFilterDeniedReasonStatsAsync(Flow.BusinessScope.BusinessType == BusinessType.B2C ? TargetRole.Consumer : TargetRole.Business, cancellationToken: ct);
        FilterDenyStats = result.Select(x => new Item
        {
            Name = x.Reason.ToDisplayText(),
            Value = x.Count
        }).ToList();
        await InvokeAsync(StateHasChanged);
    }
}
