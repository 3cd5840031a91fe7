using Microsoft.AspNetCore.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow.DataView;

// The group library's actions: tab counts, detail, export.
public partial class GroupDataView
{
    [Inject]
    private MatrixState Matrix { get; set; } = null!;

    /// <summary>The tabs' counts, from the flow's counter (which the counter strip shows too).</summary>
    private async Task UpdateCountAsync(CancellationToken cancellationToken)
    {
        await Flow.Counter.RefreshAsync(Flow, cancellationToken);
        var counts = Flow.Counter.Group;
        (PendingCount, ReviewCount, AllowCount, DenyCount) = ((int)counts.Pending, (int)counts.PendingReview, (int)counts.Allowed, (int)counts.Denied);
        await InvokeAsync(StateHasChanged);
    }

    private async Task OnRowClick(SocialGroup group)
    {
        await DialogService.ShowDialogAsync<GroupDetailDialog>(options =>
        {
            options.Modal = true;
            options.Width = "640px";
            options.Parameters.Add(nameof(GroupDetailDialog.Content), new GroupDetailDialog.GroupDetailDialogOptions
            {
                Flow = Flow, Group = group, GroupId = group.Id,
            });
        });
        await DataGrid.RefreshDataAsync(true);
        await UpdateCountAsync(CancellationToken.None);
    }

    /// <summary>Writes the groups of the open tab to a CSV file in the exports folder.</summary>
    private Task Export() => DialogService.ExportAsync(Flow, Matrix.ExportDirectory, "group", path => Flow.ExportGroupsAsync(path, FilterStatus));
}
