using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.Autorun.Components.Flow.DataView;

// The node log's tabs (filter decisions, or the node's operations the platform has), the row detail (a contact's or a group's), export.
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

    private Task OnRowClick(AutoflowEventLog log) => log.TargetType == TargetType.Channel
        ? DialogService.ShowDialogAsync<GroupDetailDialog>(options =>
        {
            options.Modal = true;
            options.Width = "640px";
            options.Parameters.Add(nameof(GroupDetailDialog.Content), new GroupDetailDialog.GroupDetailDialogOptions
            {
                Flow = Flow, GroupId = log.TargetId, Group = new SocialGroup { Id = log.TargetId, Name = log.Name, Username = log.Username },
            });
        })
        : DialogService.ShowDialogAsync<ContactDetailDialog>(options =>
        {
            options.Modal = true;
            options.Width = "640px";
            options.Parameters.Add(nameof(ContactDetailDialog.Content), new ContactDetailDialog.ContactDetailDialogOptions
            {
                Flow = Flow, ContactId = log.TargetId, TargetRole = log.TargetRole,
            });
        });

    /// <summary>Writes the node's events of the open tab to a CSV file in the exports folder.</summary>
    private Task Export() => DialogService.ExportAsync(Flow, State.ExportDirectory, NodeKind.ToString(),
        path => Flow.ExportEventsAsync(path, NodeKind, SelectedFilterStatus, SelectedOperationType, SelectedTaskId));
}
