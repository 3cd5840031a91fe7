using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Flow;

public partial class Autoflow
{
    /// <summary>
    /// Keeps the targets as a new custom task and runs its import through the scheduler; returns
    /// when the import has ended.
    /// </summary>
    public async Task<long> ImportCustomTaskAsync(MatrixTaskScheduler scheduler, AutoflowCustomTaskType type,
        IReadOnlyList<UnofficialUserIdentifier> targets, bool isFilterAllowed)
    {
        var task = new AutoflowImportTask(this);
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        await using (var db = CreateEventDbContext())
        {
            db.CustomTaskTargets.AddRange(targets.Select(x => new AutoflowCustomTaskTarget
            {
                TaskId = task.Id, Type = type, TargetId = x.Id, Username = x.Username, IsFilterAllowed = isFilterAllowed, CreationTime = now,
            }));
            await db.SaveChangesAsync();
        }
        await scheduler.ExecuteAsync(task);
        return task.Id;
    }

    /// <summary>
    /// The custom tasks with the status: pending while a target of it waits for its import.
    /// </summary>
    public async IAsyncEnumerable<AutoflowCustomTaskInfo> EnumerateCustomTasks(AutoflowCustomTaskStatus status)
    {
        List<AutoflowCustomTaskInfo> tasks;
        await using (var db = CreateEventDbContext())
        {
            tasks = await db.CustomTaskTargets.AsNoTracking().GroupBy(x => x.TaskId).Select(g => new AutoflowCustomTaskInfo(g.Key,
                    g.Min(x => x.Type), g.Any(x => x.Status == AutoflowCustomTaskStatus.Pending) ? AutoflowCustomTaskStatus.Pending : AutoflowCustomTaskStatus.Completed,
                    g.Min(x => x.CreationTime), g.Max(x => x.IsFilterAllowed ? 1 : 0) == 1))
                .ToListAsync();
        }
        foreach (var task in tasks.Where(x => x.Status == status))
            yield return task;
    }

    public async Task<int> QueryCustomTaskCount(long taskId, AutoflowCustomTaskStatus status)
    {
        await using var db = CreateEventDbContext();
        return await db.CustomTaskTargets.CountAsync(x => x.TaskId == taskId && x.Status == status);
    }

    /// <summary>Deletes the task's targets; the contacts it imported stay.</summary>
    public async Task DeleteCustomTaskAsync(long taskId)
    {
        await using var db = CreateEventDbContext();
        await db.CustomTaskTargets.Where(x => x.TaskId == taskId).ExecuteDeleteAsync();
    }
}

public record AutoflowCustomTaskInfo(long TaskId, AutoflowCustomTaskType Type, AutoflowCustomTaskStatus Status, long CreationTime, bool IsFilterAllowed);

/// <summary>
/// Imports the pending targets of a custom task: each is looked up on the platform (a target that
/// does not exist fails) and kept as a contact of the role the task type names, or as a group,
/// waiting for the filter or, when the task says so, allowed. It is no run of the flow and has no report.
/// </summary>
public sealed class AutoflowImportTask(Autoflow flow) : MatrixTask
{
    public Autoflow Flow { get; } = flow;

    public override string Name => $"导入 {Flow.BusinessScope.Name} ({Flow.Platform.Name})";

    protected override async Task ExecuteAsync()
    {
        await using var db = Flow.CreateEventDbContext();
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (var target in await db.CustomTaskTargets.Where(x => x.TaskId == Id && x.Status == AutoflowCustomTaskStatus.Pending).ToListAsync(Cancellation))
        {
            if (target.Type == AutoflowCustomTaskType.Group)
            {
                await ImportGroupAsync(db, target, now);
                continue;
            }
            var user = Lookup(target);
            target.Status = user == null ? AutoflowCustomTaskStatus.Failed : AutoflowCustomTaskStatus.Completed;
            if (user == null)
                continue;
            var contact = await db.Contacts.FindAsync(user.Id);
            if (contact == null)
                db.Contacts.Add(contact = new SocialContactEntity { Id = user.Id, CreatedAt = now });
            contact.Name = user.Name; contact.Username = user.Username; contact.AvatarUrl = user.AvatarUrl; contact.Bio = user.Bio;
            contact.Region ??= user.Region; contact.Language = user.Language; contact.PostCount = user.PostCount;
            contact.FollowerCount = user.FollowerCount; contact.FollowingCount = user.FollowingCount; contact.FriendCount = user.FriendCount;
            contact.IsPrivate = user.IsPrivate; contact.IsVerified = user.IsVerified; contact.IsBusiness = user.IsBusiness;
            contact.IsSeller = user.IsSeller; contact.CanMessage = user.CanMessage; contact.LastActiveAt = user.LastActiveAt; contact.UpdatedAt = now;
            target.TargetId = user.Id;
            target.Username = user.Username;
            var consumer = target.Type == AutoflowCustomTaskType.Customer;
            var exists = consumer ? await db.ConsumerFilterStates.AnyAsync(x => x.ContactId == user.Id) : await db.BusinessFilterStates.AnyAsync(x => x.ContactId == user.Id);
            if (exists || db.ChangeTracker.Entries<ContactFilterStateEntity>().Any(x => x.Entity.ContactId == user.Id && x.Entity is ConsumerFilterStateEntity == consumer))
                continue;
            ContactFilterStateEntity state = consumer ? new ConsumerFilterStateEntity() : new BusinessFilterStateEntity();
            state.ContactId = user.Id; state.FlowId = Flow.Id; state.CreatedAt = now; state.ImportTaskId = Id;
            if (target.IsFilterAllowed)
                (state.FilterStatus, state.FilteredAt) = (FilterStatus.Allow, now);
            db.Add(state);
        }
        await db.SaveChangesAsync(CancellationToken.None);
        await Flow.Counter.RefreshAsync(Flow, CancellationToken.None);
    }

    private async Task ImportGroupAsync(AutoflowEventDbContext db, AutoflowCustomTaskTarget target, long now)
    {
        var group = Flow.PlatformId == SocialPlatformId.Virtual
            ? VirtualSocialNetwork.GetGroup(target.TargetId, target.Username)
            : throw new NotSupportedException($"{Flow.Platform.Name} 的小组查询暂不支持");
        target.Status = group == null ? AutoflowCustomTaskStatus.Failed : AutoflowCustomTaskStatus.Completed;
        if (group == null)
            return;
        (target.TargetId, target.Username) = (group.Id, group.Username);
        var state = await db.GroupFilterStates.FindAsync(group.Id);
        if (state == null)
        {
            db.GroupFilterStates.Add(state = new GroupFilterStateEntity { GroupId = group.Id, FlowId = Flow.Id, CreatedAt = now, ImportTaskId = Id });
            if (target.IsFilterAllowed)
                (state.FilterStatus, state.FilteredAt) = (FilterStatus.Allow, now);
        }
        state.SetProfile(group, now);
    }

    private UnofficialUserInfo? Lookup(AutoflowCustomTaskTarget target)
        => Flow.PlatformId == SocialPlatformId.Virtual
            ? VirtualSocialNetwork.GetUser(target.TargetId, target.Username)
            : throw new NotSupportedException($"{Flow.Platform.Name} 的用户查询暂不支持");
}

public static class AutoflowCustomTaskDisplayText
{
    public static string ToDisplayText(this AutoflowCustomTaskStatus status) => status switch
    {
        AutoflowCustomTaskStatus.Pending => "待处理",
        AutoflowCustomTaskStatus.Completed => "已完成",
        _ => "已失败",
    };
}

/// <summary>How a platform's users are looked up: by id, by username, or either.</summary>
public enum UserIdentifierType
{
    UniqueUserId,
    Username,
    Any,
}
