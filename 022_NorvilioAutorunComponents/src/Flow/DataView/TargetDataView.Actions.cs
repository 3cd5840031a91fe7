using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.Autorun.Components.Flow.DataView;

// The node log's tabs (filter decisions, or the node's operations the platform has), the row detail, export.
public partial class TargetDataView
{
    private static readonly Dictionary<AutoflowNodeKind, MatrixOperationType[]> NodeOperations = new()
    {
        [AutoflowNodeKind.ContactSearch] = [MatrixOperationType.UserSearch, MatrixOperationType.PostSearch, MatrixOperationType.PageSearch,
            MatrixOperationType.TagSearch, MatrixOperationType.GroupSearch],
        [AutoflowNodeKind.BusinessIntercept] = [MatrixOperationType.InterceptFollowerOperation, MatrixOperationType.InterceptFollowingOperation,
            MatrixOperationType.InterceptFriendOperation, MatrixOperationType.InterceptGroupMemberOperation,
            MatrixOperationType.InterceptPostCommentOperation, MatrixOperationType.InterceptPostLikeOperation],
        [AutoflowNodeKind.Touch] = [MatrixOperationType.DirectMessage, MatrixOperationType.PostComment, MatrixOperationType.Follow, MatrixOperationType.PostLike],
    };

    private void BuildCategories()
    {
        Categories.Clear();
        if (NodeKind == AutoflowNodeKind.Filter || NodeKind == AutoflowNodeKind.Qualify)
        {
            FilterStatuses = [FilterStatus.All, FilterStatus.Allow, FilterStatus.Deny, FilterStatus.Review];
            Categories.AddRange(FilterStatuses.Select(x => x.ToDisplayText()));
            return;
        }
        // Every operation of the node (the first tab shows all); the tabs show only with two or more.
        SelectedFilterStatus = FilterStatus.All;
        OperationTypes = [MatrixOperationType.None, .. NodeOperations.GetValueOrDefault(NodeKind, []).Where(PlatformSupports.IsOperationSupport)];
        Categories.AddRange(OperationTypes.Select(x => x == MatrixOperationType.None ? "全部" : x.ToDisplayText()));
    }

    private Task OnRowClick(AutoflowEventLog log)
        => DialogService.ShowDialogAsync<ContactDetailDialog>(options =>
        {
            options.Modal = true;
            options.Width = "640px";
            options.Parameters.Add(nameof(ContactDetailDialog.Content), new ContactDetailDialog.ContactDetailDialogOptions
            {
                Flow = Flow, ContactId = log.TargetId, TargetRole = log.TargetRole,
            });
        });

    /// <summary>Writes the node's events of the open tab to a CSV file in the exports folder.</summary>
    private async Task Export()
    {
        if (Flow.Exporting)
            return;
        var folder = State.ExportDirectory;
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, $"flow-{Flow.Id}-{NodeKind}-{DateTime.Now:yyyyMMddHHmmss}.csv");
        var error = await Flow.ExportEventsAsync(path, NodeKind, SelectedFilterStatus, SelectedOperationType, SelectedTaskId);
        if (error == null)
            await DialogService.ToastSuccessAsync($"已导出到 {path}");
        else
            await DialogService.ShowErrorAsync(error);
    }
}
