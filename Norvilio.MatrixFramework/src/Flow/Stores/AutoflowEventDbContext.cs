using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Flow.Stores;

/// <summary>
/// A flow's own database (<c>flow-{Id}.db</c> beside flow.db): the contacts it found, where each
/// stands in the business and consumer filters, the groups it found with where each stands in
/// the group filter, the node events, the run reports and the imported targets of its custom tasks.
/// </summary>
public class AutoflowEventDbContext(DbContextOptions<AutoflowEventDbContext> options) : DbContext(options)
{
    public DbSet<SocialContactEntity> Contacts => Set<SocialContactEntity>();

    public DbSet<BusinessFilterStateEntity> BusinessFilterStates => Set<BusinessFilterStateEntity>();

    public DbSet<ConsumerFilterStateEntity> ConsumerFilterStates => Set<ConsumerFilterStateEntity>();

    public DbSet<GroupFilterStateEntity> GroupFilterStates => Set<GroupFilterStateEntity>();

    public DbSet<AutoflowEventLog> EventLogs => Set<AutoflowEventLog>();

    public DbSet<AutoflowReport> Reports => Set<AutoflowReport>();

    public DbSet<AutoflowCustomTaskTarget> CustomTaskTargets => Set<AutoflowCustomTaskTarget>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<SocialContactEntity>().Property(x => x.Id).ValueGeneratedNever();
        modelBuilder.Entity<BusinessFilterStateEntity>().HasKey(x => x.ContactId);
        modelBuilder.Entity<BusinessFilterStateEntity>().HasOne(x => x.Contact).WithMany().HasForeignKey(x => x.ContactId);
        modelBuilder.Entity<ConsumerFilterStateEntity>().HasKey(x => x.ContactId);
        modelBuilder.Entity<ConsumerFilterStateEntity>().HasOne(x => x.Contact).WithMany().HasForeignKey(x => x.ContactId);
        modelBuilder.Entity<GroupFilterStateEntity>().HasKey(x => x.GroupId);
        modelBuilder.Entity<AutoflowReport>().Property(x => x.Id).ValueGeneratedNever();
        modelBuilder.Entity<AutoflowEventLog>().HasIndex(x => x.TaskId);
    }
}

/// <summary>
/// A user found on the platform, with what its profile and avatar tell.
/// </summary>
public class SocialContactEntity
{
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? Username { get; set; }
    public string? AvatarUrl { get; set; }
    public string? Bio { get; set; }
    public string? Category { get; set; }
    public string? Region { get; set; }
    public string? Language { get; set; }
    public string? Address { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public DateOnly? Birthday { get; set; }
    public Gender? Gender { get; set; }
    public long? LastActiveAt { get; set; }
    public int? PostCount { get; set; }
    public int? FollowerCount { get; set; }
    public int? FollowingCount { get; set; }
    public int? FriendCount { get; set; }
    public bool? IsPrivate { get; set; }
    public bool? IsVerified { get; set; }
    public bool? IsBusiness { get; set; }
    public bool? IsSeller { get; set; }
    public bool? CanMessage { get; set; }
    public long CreatedAt { get; set; }
    public long UpdatedAt { get; set; }
}

/// <summary>
/// Where a contact stands in one of the flow's filters (one row a contact and role).
/// </summary>
public abstract class ContactFilterStateEntity
{
    public long ContactId { get; set; }
    public long FlowId { get; set; }
    public SocialContactEntity Contact { get; set; } = null!;
    public FilterStatus FilterStatus { get; set; }
    public int? FilterScore { get; set; }
    public FilterDeniedReason FilterDeniedReason { get; set; }
    public long FilteredAt { get; set; }
    public int InterceptExecuteCount { get; set; }
    public int TouchExecuteCount { get; set; }
    /// <summary>The custom task that imported the contact; null when a run found it.</summary>
    public long? ImportTaskId { get; set; }
    /// <summary>The contact it was intercepted from.</summary>
    public long? SourceId { get; set; }
    public long CreatedAt { get; set; }
}

public class BusinessFilterStateEntity : ContactFilterStateEntity;

public class ConsumerFilterStateEntity : ContactFilterStateEntity;

/// <summary>
/// A group found on the platform (or imported) and where it stands in the group filter.
/// </summary>
public class GroupFilterStateEntity
{
    public long GroupId { get; set; }
    public long FlowId { get; set; }
    public string? Name { get; set; }
    public string? Username { get; set; }
    public string? AvatarUrl { get; set; }
    public string? Bio { get; set; }
    public int? MemberCount { get; set; }
    public FilterStatus FilterStatus { get; set; }
    public int? FilterScore { get; set; }
    public FilterDeniedReason DeniedReason { get; set; }
    public long FilteredAt { get; set; }
    public int InterceptExecuteCount { get; set; }
    /// <summary>When its members were last taken (Unix seconds).</summary>
    public long InterceptedAt { get; set; }
    /// <summary>The custom task that imported the group; null when a run found it.</summary>
    public long? ImportTaskId { get; set; }
    public long CreatedAt { get; set; }
    public long UpdatedAt { get; set; }

    public void SetProfile(UnofficialGroupInfo group, long now)
        => (Name, Username, AvatarUrl, Bio, MemberCount, UpdatedAt) = (group.Name, group.Username, group.AvatarUrl, group.Bio, group.MemberCount, now);
}

/// <summary>
/// One run of a flow; Id is the run task's id.
/// </summary>
public class AutoflowReport
{
    public long Id { get; set; }
    public int No { get; set; }
    public bool IsScheduled { get; set; }
    public AutoflowNodeKind Nodes { get; set; }
    /// <summary>Unix seconds.</summary>
    public long StartedAt { get; set; }
    /// <summary>Unix seconds; 0 while the run goes on.</summary>
    public long EndedAt { get; set; }
    public int SearchCount { get; set; }
    public int NewContactCount { get; set; }
    public int AllowedCount { get; set; }
    public int ReviewCount { get; set; }
    public int DeniedCount { get; set; }
    public int InterceptCount { get; set; }
    public int TouchSuccessCount { get; set; }
    public int TouchFailedCount { get; set; }
    public int RiskCount { get; set; }
}

/// <summary>
/// One event of a node on one target (a search hit, a filter decision, an intercept, a touch).
/// </summary>
public partial class AutoflowEventLog : ISocialTarget
{
    public long Id { get; set; }
    public long? TaskId { get; set; }
    public AutoflowNodeKind NodeKind { get; set; }
    public MatrixOperationType OperationType { get; set; }
    public TargetType TargetType { get; set; }
    public TargetRole TargetRole { get; set; }
    public long TargetId { get; set; }
    public string? Name { get; set; }
    public string? Username { get; set; }
    public string? AvatarUrl { get; set; }
    public FilterStatus FilterStatus { get; set; }
    public int? FilterScore { get; set; }
    public FilterDeniedReason FilterDeniedReason { get; set; }
    public TouchStatus TouchStatus { get; set; }
    public TouchErrorCode TouchErrorCode { get; set; }
    public string? MessageText { get; set; }
    public Guid? AccountId { get; set; }
    /// <summary>The search term that found the target.</summary>
    public string? Keyword { get; set; }
    /// <summary>The contact the target was intercepted from.</summary>
    public long? SourceId { get; set; }
    public string? SourceName { get; set; }
    public string? SourceUsername { get; set; }
    /// <summary>Unix milliseconds.</summary>
    public long CreatedAt { get; set; }

    long ISocialTarget.Id => TargetId;

    public string? GetProfileUrl(SocialPlatformId platformId)
        => new Norvilio.SocialSdk.Unofficial.UnofficialUserIdentifier { Id = TargetId, Username = Username }.GetProfileUrl(platformId);

    public ISocialTarget? GetSuorceTarget()
        => SourceId is { } id ? new SocialTarget { Id = id, Name = SourceName, Username = SourceUsername } : null;
}

/// <summary>
/// A target imported by a custom task, waiting for or done by the run.
/// </summary>
public class AutoflowCustomTaskTarget
{
    public long Id { get; set; }
    public long TaskId { get; set; }
    public AutoflowCustomTaskType Type { get; set; }
    public long TargetId { get; set; }
    public string? Username { get; set; }
    public AutoflowCustomTaskStatus Status { get; set; }
    public bool IsFilterAllowed { get; set; }
    public long CreationTime { get; set; }
}
