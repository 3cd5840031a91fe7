using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.Home;

public partial class HomeView
{
    private async Task GetSearchStatsAsync(CancellationToken ct = default)
    {
        var json = await Flow.Total.GetN8nChatHistoryTotalAsync();
        // Zero-rate terms are dropped before ranking. The cast truncates, so a rate of 0.456
        // becomes 45, and rates under 0.01 pass the filter but show as 0.
        TermFilterStats = json.Results
            .Where(x => x.ConversionRate > 0)
            .Select(x => new Item
            {
                Name = x.SearchTerm.ToDisplayText(),
                Value = (int)(x.ConversionRate * 100)
            })
            .OrderByDescending(x => x.Value)
            .Take(20)
            .ToList();
    }

    private async Task GetFilterScoreStatsAsync(CancellationToken ct = default)
    {
        var result = await Flow.CountGroupByScore();
        // Band 1 is the highest. Any code other than 1 to 4 is shown as "0 ~ 20".
        FilterScoreStats = result.Select(x => new Item
        {
            Name = x.Range switch
            {
                1 => "85 ~ 100",
                2 => "70 ~ 85",
                3 => "45 ~ 70",
                4 => "20 ~ 45",
                _ => "0 ~ 20"
            },
            Value = x.Count
        }).ToList();
    }

    private async Task GetFilterDenyStatsAsync(CancellationToken ct = default)
    {
        var result = await Flow.DeniedReasonStats();
        // The list is not sorted, so donut slices follow the order of the results.
        FilterDenyStats = result.Select(x => new Item
        {
            Name = x.Reason.ToDisplayText(),
            Value = x.Count
        }).ToList();
    }
}
