using Microsoft.AspNetCore.Components;
using Norvilio.MatrixFramework.Pool;

namespace Norvilio.Autorun.Components.Flow.DataView;

// The risk tab's actions: switch active/released, unlock one or all (the pool lets the account work again).
public partial class RiskRecordDataView
{
    [Inject] private MatrixPoolState Pools { get; set; } = null!;

    private Task CategoryIndexChanged(int index)
    {
        if (CategoryIndex == index)
            return Task.CompletedTask;
        CategoryIndex = index;
        return DataGrid.RefreshDataAsync(true);
    }

    private Task UnlockAll() => UnlockAsync(null);

    private Task Unlock(RiskItem item) => UnlockAsync([item.Id]);

    private async Task UnlockAsync(IReadOnlyCollection<int>? ids)
    {
        var pool = Pools.GetPool(Flow.PlatformId);
        foreach (var record in await Flow.UnlockRiskRecordsAsync(ids))
            pool.Unlock(record.AccountId, record.OperationType);
        await DataGrid.RefreshDataAsync(true);
    }
}
