using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging.Abstractions;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Tasks;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Flow;

public partial class Autoflow
{
    private IDbContextFactory<AutoflowEventDbContext>? _dataDbFactory;

    [NotMapped] public AutoflowCounter Counter { get; } = new();

    /// <summary>The run going on, null while the flow is Off.</summary>
    [NotMapped] public AutoflowRunTask? RunningTask { get; private set; }

    [NotMapped] public bool Exporting { get; private set; }

    /// <summary>The new node events, in batches as a run writes them.</summary>
    public event Action<IReadOnlyList<AutoflowEventLog>>? Events;

    public event Action? ExportStarting;

    /// <summary>Raised with the error, or null when the export was written.</summary>
    public event Action<string?>? ExportCompleted;

    /// <summary>
    /// The flow's own database, <c>flow-{Id}.db</c> beside flow.db; created (or given the tables
    /// and columns it lacks) on first use.
    /// </summary>
    [NotMapped]
    public IDbContextFactory<AutoflowEventDbContext> DataDbFactory
    {
        get
        {
            lock (Counter)
                return _dataDbFactory ??= CreateDataDbFactory();
        }
    }

    public AutoflowEventDbContext CreateEventDbContext() => DataDbFactory.CreateDbContext();

    /// <summary>
    /// The allowed groups whose members are due to be taken: never taken (pending), or taken longer
    /// ago than <see cref="AutoflowCollectOptions.InterceptGroupMemberIntervalDays"/> (repeat).
    /// </summary>
    public Expression<Func<GroupFilterStateEntity, bool>> GroupInterceptDue(bool pending, bool repeat)
    {
        var before = DateTimeOffset.UtcNow.AddDays(-Options.CollectOptions.InterceptGroupMemberIntervalDays).ToUnixTimeSeconds();
        return x => x.FilterStatus == FilterStatus.Allow
            && (pending && x.InterceptExecuteCount == 0 || repeat && x.InterceptExecuteCount > 0 && x.InterceptedAt <= before);
    }

    private IDbContextFactory<AutoflowEventDbContext> CreateDataDbFactory()
    {
        string folder;
        using (var db = Manager.DbFactory.CreateDbContext())
            folder = Path.GetDirectoryName(Path.GetFullPath(db.Database.GetDbConnection().DataSource))!;
        var options = new DbContextOptionsBuilder<AutoflowEventDbContext>()
            .UseSqlite($"Data Source={Path.Combine(folder, $"flow-{Id}.db")}").Options;
        using (var db = new AutoflowEventDbContext(options))
            new DbContextMigratior(db, NullLogger.Instance).MigrateAsync().GetAwaiter().GetResult();
        return new PooledDbContextFactory<AutoflowEventDbContext>(options);
    }

    /// <summary>
    /// Starts a run with the parameters through the scheduler; null when one runs already.
    /// </summary>
    public AutoflowRunTask? Start(MatrixTaskScheduler scheduler, AutoflowStartParameters parameters, bool isScheduled = false)
    {
        if (Status != AutoflowStatus.Off)
            return null;
        var task = new AutoflowRunTask(this, parameters, isScheduled);
        RunningTask = task;
        Status = AutoflowStatus.Active;
        Manager.AcceptChanges();
        scheduler.Execute(task);
        return task;
    }

    internal void EndRun(AutoflowRunTask task)
    {
        if (RunningTask != task)
            return;
        RunningTask = null;
        Status = AutoflowStatus.Off;
        Manager.AcceptChanges();
    }

    internal void OnEvents(IReadOnlyList<AutoflowEventLog> events) => Events?.Invoke(events);

    /// <summary>
    /// Keeps a lockout the run ran into; the risk tab shows it until it ends.
    /// </summary>
    internal async Task AddRiskRecordAsync(RiskRecord record)
    {
        record.FlowId = Id;
        await using (var db = await Manager.DbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.RiskRecords.Add(record);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        RiskRecords.Add(record);
        Manager.AcceptChanges();
    }

    /// <summary>
    /// Sets the filter status of the contacts of the role that now have <paramref name="from"/>
    /// (and match the query) to <paramref name="to"/>, as a manual decision.
    /// </summary>
    public async Task SetContactFilterStatus(TargetRole role, FilterStatus from, FilterStatus to,
        Func<IQueryable<SocialContact>, IQueryable<SocialContact>>? query = null)
    {
        await using var db = CreateEventDbContext();
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        List<long> ids;
        if (role == TargetRole.Consumer)
        {
            var states = db.ConsumerFilterStates.Where(x => x.FilterStatus == from);
            ids = query == null ? await states.Select(x => x.ContactId).ToListAsync() : await query(states.Select(SocialContact.ConsumerSelectorExpression)).Select(x => x.Id).ToListAsync();
            await db.ConsumerFilterStates.Where(x => ids.Contains(x.ContactId)).ExecuteUpdateAsync(x => x
                .SetProperty(s => s.FilterStatus, to).SetProperty(s => s.FilteredAt, now).SetProperty(s => s.FilterDeniedReason, FilterDeniedReason.None));
        }
        else
        {
            var states = db.BusinessFilterStates.Where(x => x.FilterStatus == from);
            ids = query == null ? await states.Select(x => x.ContactId).ToListAsync() : await query(states.Select(SocialContact.BusinessSelectorExpression)).Select(x => x.Id).ToListAsync();
            await db.BusinessFilterStates.Where(x => ids.Contains(x.ContactId)).ExecuteUpdateAsync(x => x
                .SetProperty(s => s.FilterStatus, to).SetProperty(s => s.FilteredAt, now).SetProperty(s => s.FilterDeniedReason, FilterDeniedReason.None));
        }
        await Counter.RefreshAsync(this);
    }

    /// <summary>
    /// Writes the contacts of the role and status to a CSV file; returns the error, or null when the file was written.
    /// </summary>
    public Task<string?> ExportContactsAsync(string path, TargetRole role, FilterStatus status)
        => ExportAsync(path, "Id,Username,Name,FilterStatus,FilterScore,Region,Language,Gender,Followers,ProfileUrl", db => role == TargetRole.Consumer
                ? db.ConsumerFilterStates.AsNoTracking().Where(x => status == FilterStatus.All || x.FilterStatus == status).Select(SocialContact.ConsumerSelectorExpression)
                : db.BusinessFilterStates.AsNoTracking().Where(x => status == FilterStatus.All || x.FilterStatus == status).Select(SocialContact.BusinessSelectorExpression),
            x => [x.Id, x.Username, x.Name, x.FilterStatus, x.FilterScore, x.Region, x.Language, x.Gender, x.FollowerCount, x.GetProfileUrl(PlatformId)]);
}
