using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow.Stores;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The flow's counts as the counter strip shows them, read from the flow's database; a run
/// refreshes them as it goes and <see cref="Updated"/> tells the screens.
/// </summary>
public partial class AutoflowCounter
{
    public event Action? Updated;

    public SearchCount ContactSearch { get; private set; }
    public FilterCount Business { get; private set; }
    public FilterCount Group { get; private set; }
    public SearchCount ContactIntercept { get; private set; }
    public FilterCount Consumer { get; private set; }
    public long ContactUntouch { get; private set; }
    public long ContactTouched { get; private set; }
    public long TouchSuccess { get; private set; }
    public long TouchFailed { get; private set; }
    public ExecutionTotal Total { get; private set; }

    public readonly record struct SearchCount(long Total, long New);

    public readonly record struct FilterCount(long Pending, long PendingReview, long Allowed, long Denied);

    /// <summary>Runs and their time in seconds.</summary>
    public readonly record struct ExecutionTotal(long ExecutionCount, long ExecutionDuration);

    public async Task RefreshAsync(Autoflow flow, CancellationToken cancellationToken = default)
    {
        await using var db = flow.CreateEventDbContext();
        var logs = db.EventLogs.AsNoTracking();
        ContactSearch = new(await logs.CountAsync(x => x.NodeKind == AutoflowNodeKind.ContactSearch, cancellationToken),
            await db.BusinessFilterStates.CountAsync(x => x.SourceId == null && x.ImportTaskId == null, cancellationToken));
        Business = await CountAsync(db.BusinessFilterStates.Select(x => x.FilterStatus), cancellationToken);
        Group = await CountAsync(db.GroupFilterStates.Select(x => x.FilterStatus), cancellationToken);
        Consumer = await CountAsync(db.ConsumerFilterStates.Select(x => x.FilterStatus), cancellationToken);
        ContactIntercept = new(await logs.CountAsync(x => x.NodeKind == AutoflowNodeKind.BusinessIntercept, cancellationToken),
            await db.ConsumerFilterStates.CountAsync(x => x.SourceId != null, cancellationToken)
            + await db.BusinessFilterStates.CountAsync(x => x.SourceId != null, cancellationToken));
        var b2c = flow.BusinessScope.BusinessType == Norvilio.MatrixFramework.Business.BusinessType.B2C;
        ContactUntouch = b2c
            ? await db.ConsumerFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.TouchExecuteCount == 0, cancellationToken)
            : await db.BusinessFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.TouchExecuteCount == 0, cancellationToken);
        var touches = logs.Where(x => x.NodeKind == AutoflowNodeKind.Touch);
        ContactTouched = await touches.CountAsync(cancellationToken);
        TouchSuccess = await touches.CountAsync(x => x.TouchStatus == TouchStatus.Succeeded, cancellationToken);
        TouchFailed = await touches.CountAsync(x => x.TouchStatus == TouchStatus.Failed, cancellationToken);
        var reports = await db.Reports.AsNoTracking().Where(x => x.EndedAt > 0).Select(x => x.EndedAt - x.StartedAt).ToListAsync(cancellationToken);
        Total = new(reports.Count, reports.Sum());
        await RefreshTotalsAsync(flow, db, cancellationToken);
        Updated?.Invoke();
    }

    private static async Task<FilterCount> CountAsync(IQueryable<FilterStatus> states, CancellationToken cancellationToken)
    {
        var counts = await states.GroupBy(x => x).Select(x => new { x.Key, Count = x.Count() })
            .ToDictionaryAsync(x => x.Key, x => (long)x.Count, cancellationToken);
        return new(counts.GetValueOrDefault(FilterStatus.None), counts.GetValueOrDefault(FilterStatus.Review),
            counts.GetValueOrDefault(FilterStatus.Allow), counts.GetValueOrDefault(FilterStatus.Deny));
    }
}
