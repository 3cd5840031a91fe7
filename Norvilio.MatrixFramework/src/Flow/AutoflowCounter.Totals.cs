using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The totals and today's gains the flow's home page shows.
/// </summary>
public partial class AutoflowCounter
{
    public long RealTimeContactSearchUniqueCount => ContactSearch.New;
    public long RealTimeContactInterceptCount => ContactIntercept.New;
    public long RealTimeContactCollectUniqueCount => ContactSearch.New + ContactIntercept.New;
    public long RealTimeBusinessFilterReviewUniqueCount => Business.PendingReview;
    public long RealTimeBusinessFilterAllowUniqueCount => Business.Allowed;
    public long RealTimeBusinessFilterDenyUniqueCount => Business.Denied;
    public long RealTimeBusinessFilterUniqueCount => Business.PendingReview + Business.Allowed + Business.Denied;
    public long RealTimeConsumerFilterAllowUniqueCount => Consumer.Allowed;
    public long RealTimeConsumerFilterDenyUniqueCount => Consumer.Denied;
    public long RealTimeConsumerFilterUniqueCount => Consumer.PendingReview + Consumer.Allowed + Consumer.Denied;

    public long RealTimeContactTouchUniqueCount { get; private set; }
    public long RealTimeContactTouchMessageCount { get; private set; }
    public long RealTimeContactTouchCommentCount { get; private set; }
    /// <summary>The risks the runs ran into (and avoided by resting the account).</summary>
    public int RealTimeRiskTriggered { get; private set; }
    /// <summary>The accounts the runs used, and those of them the platform suspended since.</summary>
    public int RealTimeAccountInvested { get; private set; }
    public int RealTimeAccountBanned { get; private set; }

    public long TodayB2BCollect { get; private set; }
    public long TodayB2CCollect { get; private set; }
    public long TodayBusinessFilter { get; private set; }
    public long TodayConsumerFilter { get; private set; }
    public long TodayTouch { get; private set; }

    public TodayCounter Today => new(this);

    public readonly struct TodayCounter(AutoflowCounter counter)
    {
        /// <summary>Reads the counts again (the home page opens before a run refreshes them).</summary>
        public Task TryRefreshAsync(Autoflow flow) => counter.RefreshAsync(flow);
    }

    private async Task RefreshTotalsAsync(Autoflow flow, AutoflowEventDbContext db, CancellationToken cancellationToken)
    {
        var touches = db.EventLogs.AsNoTracking().Where(x => x.NodeKind == AutoflowNodeKind.Touch && x.TouchStatus == TouchStatus.Succeeded);
        RealTimeContactTouchUniqueCount = await touches.Select(x => x.TargetId).Distinct().CountAsync(cancellationToken);
        RealTimeContactTouchMessageCount = await touches.CountAsync(x => x.OperationType == MatrixOperationType.PersonalLetter, cancellationToken);
        RealTimeContactTouchCommentCount = await touches.CountAsync(x => x.OperationType == MatrixOperationType.Comment, cancellationToken);
        RealTimeRiskTriggered = await db.Reports.SumAsync(x => x.RiskCount, cancellationToken);
        var accountIds = await db.EventLogs.Where(x => x.AccountId != null).Select(x => x.AccountId!.Value).Distinct().ToListAsync(cancellationToken);
        RealTimeAccountInvested = accountIds.Count;
        var accounts = flow.Manager.Services.GetService<MatrixState>()?.Accounts ?? [];
        RealTimeAccountBanned = accounts.Count(x => accountIds.Contains(x.Id) && x.LoginStatus == SocialLoginStatus.Suspended);

        var today = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
        var business = await db.BusinessFilterStates.CountAsync(x => x.CreatedAt >= today && x.ImportTaskId == null, cancellationToken);
        TodayB2BCollect = business;
        TodayB2CCollect = business + await db.ConsumerFilterStates.CountAsync(x => x.CreatedAt >= today && x.ImportTaskId == null, cancellationToken);
        TodayBusinessFilter = await db.BusinessFilterStates.CountAsync(x => x.FilteredAt >= today && x.FilterStatus != FilterStatus.None, cancellationToken);
        TodayConsumerFilter = await db.ConsumerFilterStates.CountAsync(x => x.FilteredAt >= today && x.FilterStatus != FilterStatus.None, cancellationToken);
        TodayTouch = await touches.CountAsync(x => x.CreatedAt >= today * 1000, cancellationToken);
    }
}
