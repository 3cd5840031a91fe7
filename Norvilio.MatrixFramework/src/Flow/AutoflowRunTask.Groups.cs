using Microsoft.EntityFrameworkCore;
using Norvilio.AI;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Flow;

// The group path: the groups the flow's keywords find, their AI filter, and their members taken
// as contacts (consumers in B2C, business contacts in B2B) with the group as their source.
public sealed partial class AutoflowRunTask
{
    private async Task RunGroupBacklogAsync()
    {
        var p = parameters;
        if (p.IsGroupFilterActive && (p.GroupFilter.IncludePending || p.GroupFilter.IncludeImport))
            await HandleGroupsAsync(await SelectGroupsAsync(x => x.FilterStatus == FilterStatus.None
                && (p.GroupFilter.IncludePending && x.ImportTaskId == null || p.GroupFilter.IncludeImport && x.ImportTaskId != null)));
        if (p.IsGroupInterceptActive && (p.GroupIntercept.IncludePending || p.GroupIntercept.AllowRepeatIntercept))
            await InterceptGroupsAsync(await SelectGroupsAsync(Flow.GroupInterceptDue(p.GroupIntercept.IncludePending, p.GroupIntercept.AllowRepeatIntercept)));
    }

    private async Task SearchGroupsAsync()
    {
        foreach (var term in Flow.SearchTerms.Where(x => x.Type == SearchTermType.Keyword && !x.IsDisabled).ToList())
        {
            for (var page = 0; ; page++)
            {
                Cancellation.ThrowIfCancellationRequested();
                var groups = await UseAccountAsync(MatrixOperationType.GroupSearch, _ => Task.FromResult(PlatformSearchGroups(term.Term, page)));
                if (groups is not { Count: > 0 })
                    break;
                _report.SearchCount += groups.Count;
                var added = await AddGroupsAsync(groups, term.Term);
                if (parameters.GroupSearch.AfterDoFilter)
                    await HandleGroupsAsync(added);
                await FlushAsync();
            }
        }
    }

    /// <summary>Filters the groups, then takes the members of the allowed ones when the filter's next step says so.</summary>
    private async Task HandleGroupsAsync(List<long> ids)
    {
        if (ids.Count == 0 || !parameters.IsGroupFilterActive)
            return;
        var allowed = await FilterGroupsAsync(ids);
        if (parameters.GroupFilter.AfterDoIntercept && parameters.IsGroupInterceptActive)
            await InterceptGroupsAsync(allowed);
    }

    private async Task<List<long>> FilterGroupsAsync(List<long> ids)
    {
        var options = Flow.Options.GroupFilterOptions;
        var allowed = new List<long>();
        foreach (var id in ids)
        {
            Cancellation.ThrowIfCancellationRequested();
            await using var db = Flow.CreateEventDbContext();
            var group = await db.GroupFilterStates.FindAsync(id);
            if (group == null || group.FilterStatus != FilterStatus.None)
                continue;
            int? score = null;
            if (_ai != null)
            {
                var match = (await _ai.GroupMatchAsync(new GroupMatchRequest
                {
                    TopicDescription = Flow.BusinessScope.Description, Nickname = group.Name, Bio = group.Bio,
                }, Cancellation)).Value;
                score = B2C ? match.Consumer : match.Business;
            }
            var (status, reason) = options.Evaluate(group.MemberCount, score);
            (group.FilterStatus, group.FilterScore, group.DeniedReason, group.FilteredAt) = (status, score, reason, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            await db.SaveChangesAsync();
            CountDecision(status);
            if (status == FilterStatus.Allow)
                allowed.Add(id);
            Log(AutoflowNodeKind.GroupFilter, group, MatrixOperationType.None, x => { x.FilterStatus = status; x.FilterScore = score; x.FilterDeniedReason = reason; });
        }
        await FlushAsync();
        return allowed;
    }

    /// <summary>
    /// Takes the members of the groups as contacts of the flow's role, then filters them when the
    /// member step's next step says so.
    /// </summary>
    private async Task InterceptGroupsAsync(List<long> ids)
    {
        var role = B2C ? TargetRole.Consumer : TargetRole.Business;
        foreach (var id in ids)
        {
            Cancellation.ThrowIfCancellationRequested();
            var users = await UseAccountAsync(MatrixOperationType.InterceptGroupMemberOperation, _ => Task.FromResult(PlatformGroupMembers(id)));
            if (users == null)
                return;
            _report.InterceptCount += users.Count;
            var added = await AddContactsAsync(role, users, AutoflowNodeKind.BusinessIntercept, MatrixOperationType.InterceptGroupMemberOperation, null, id);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await using (var db = Flow.CreateEventDbContext())
                await db.GroupFilterStates.Where(x => x.GroupId == id).ExecuteUpdateAsync(x => x
                    .SetProperty(s => s.InterceptExecuteCount, s => s.InterceptExecuteCount + 1).SetProperty(s => s.InterceptedAt, now));
            if (parameters.GroupIntercept.AfterDoFilter)
                await FilterInterceptedAsync(added);
            await FlushAsync();
        }
    }

    /// <summary>Keeps the groups and their profiles; returns the ids new to the flow.</summary>
    private async Task<List<long>> AddGroupsAsync(IReadOnlyList<UnofficialGroupInfo> groups, string keyword)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var added = new List<long>();
        await using var db = Flow.CreateEventDbContext();
        foreach (var found in groups.DistinctBy(x => x.Id))
        {
            var group = await db.GroupFilterStates.FindAsync(found.Id);
            if (group == null)
            {
                db.GroupFilterStates.Add(group = new GroupFilterStateEntity { GroupId = found.Id, FlowId = Flow.Id, CreatedAt = now });
                added.Add(found.Id);
            }
            group.SetProfile(found, now);
            Log(AutoflowNodeKind.ContactSearch, group, MatrixOperationType.GroupSearch, x => x.Keyword = keyword);
        }
        await db.SaveChangesAsync();
        return added;
    }

    private async Task<List<long>> SelectGroupsAsync(System.Linq.Expressions.Expression<Func<GroupFilterStateEntity, bool>> predicate)
    {
        await using var db = Flow.CreateEventDbContext();
        return await db.GroupFilterStates.Where(predicate).Select(x => x.GroupId).ToListAsync();
    }

    private void Log(AutoflowNodeKind node, GroupFilterStateEntity group, MatrixOperationType operation, Action<AutoflowEventLog> set)
        => Add(new AutoflowEventLog
        {
            TaskId = Id, NodeKind = node, OperationType = operation, TargetType = TargetType.Channel, TargetId = group.GroupId,
            Name = group.Name, Username = group.Username, AvatarUrl = group.AvatarUrl, Bio = group.Bio, MemberCount = group.MemberCount,
            CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        }, set);

    private List<UnofficialGroupInfo> PlatformSearchGroups(string term, int page)
        => Flow.PlatformId == SocialPlatformId.Virtual
            ? [.. VirtualSocialNetwork.SearchGroups(term, page)]
            : throw new NotSupportedException($"{Flow.Platform.Name} 的小组搜索暂不支持");

    private List<UnofficialUserInfo> PlatformGroupMembers(long groupId)
        => Flow.PlatformId == SocialPlatformId.Virtual
            ? [.. VirtualSocialNetwork.GetGroupMembers(groupId)]
            : throw new NotSupportedException($"{Flow.Platform.Name} 的小组成员采集暂不支持");
}
