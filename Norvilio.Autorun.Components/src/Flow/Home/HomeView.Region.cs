/*
 * Fills RegionStats with the five regions holding the largest counts, then re-renders through the
 * component dispatcher.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Flow.Home;

public partial class HomeView
{
    private async Task GetFilterReasonStatsAsync(CancellationToken ct = default)
    {
        var result = await Flow.CountGroupRegion();
        // The sort is stable, so tied counts keep query order.
        RegionStats = result.Select(x => new Item
        {
            Name = x.Region,
            Value = x.Count
        }).OrderByDescending(x => x.Value).Take(5).ToList();
        await InvokeAsync(StateHasChanged);
    }
}
