/*
 * Feeds a Fluent UI data grid with one flow's risk records. CategoryIndex splits them into two
 * sets: lockouts still in force, and records that are unlocked or whose lockout has ended. The
 * grid's items provider builds an untracked EF Core query on each request, projects rows into
 * RiskItem, sorts them and then turns the Unix-second timestamps into DateTimeOffset values. A
 * risk trigger event for the same flow makes the grid reload.
 */
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.DataView;

public partial class RiskRecordDataView
{
    /// <summary>
    /// Grid row model. Lockout and LockoutEnd are not part of the database projection; they are
    /// filled in from the second counts only after the rows are loaded.
    /// </summary>
    private class RiskItem
    {
        public int Id { get; set; }
        public bool IsUnlocked { get; set; }
        public Guid? AccountId { get; set; }
        public MatrixOperationType OperationType { get; set; }
        public LockoutReason LockReason { get; set; }
        public RiskSeverity Severity { get; set; }
        public long LockoutAt { get; set; }
        public long LockoutEndAt { get; set; }
        public DateTimeOffset Lockout { get; set; }
        public DateTimeOffset LockoutEnd { get; set; }
    }

    private FluentDataGrid<RiskItem> DataGrid = null!;

    private GridItemsProvider<RiskItem> ItemsProvider = null!;

    private int CategoryIndex = 0;

    [Parameter]
    public Autoflow Flow { get; set; } = null!;

    protected override void OnInitialized()
    {
        ItemsProvider = async req =>
        {
            // The current time in Unix seconds is compared against LockoutEndAt. For example, a
            // record ending at 1000 counts as active while ts is 999 and moves to the other
            // category once ts reaches 1000.
            var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            using var context = DbContextFactory.CreateDbContext();
            var query = (from x in context.RiskRecords.AsNoTracking() where x.FlowId == Flow.Id select x);

            // Category 0 holds the active lockouts and any other index holds the rest. The two
            // filters are exact complements, so every record of the flow appears in exactly one of
            // them.
            query = CategoryIndex switch
            {
                0 => query.Where(x => !x.IsUnlocked && x.LockoutEndAt > ts),
                _ => query.Where(x => x.IsUnlocked || x.LockoutEndAt <= ts),
            };

            var recordsQuery = (from x in query
                select new RiskItem
                {
                    Id = x.Id,
                    AccountId = x.AccountId,
                    OperationType = x.OperationType,
                    LockReason = x.LockReason,
                    Severity = x.Severity,
                    LockoutAt = x.LockoutAt,
                    LockoutEndAt = x.LockoutEndAt,
                    IsUnlocked = x.IsUnlocked
                });

            if (req.GetSortByProperties().Count > 0)
            {
                recordsQuery = req.ApplySorting(recordsQuery);
            }
            else
            {
                // With no sort column chosen in the grid, the newest lockouts come first.
                recordsQuery =
                    recordsQuery.OrderByDescending(x => x.LockoutAt);
            }

            if (CategoryIndex != 0)
            {
                // Only the non-active category is capped. Because Take runs after sorting, the cap
                // keeps the first 100 rows of the current order.
                recordsQuery = recordsQuery.Take(100);
            }

            var records = await recordsQuery.ToListAsync(req.CancellationToken);
            foreach (var item in records)
            {
                item.Lockout = DateTimeOffset.FromUnixTimeSeconds(item.LockoutAt);
                item.LockoutEnd = DateTimeOffset.FromUnixTimeSeconds(item.LockoutEndAt);
            }

            // The total count is the number of rows loaded, so the grid never asks for rows beyond
            // this list.
            return GridItemsProviderResult.From(records, records.Count);
        };

        SubscribeAction<AutoflowRiskTriggerEvent>(action =>
        {
            if (action.Flow.Id == Flow.Id)
            {
                // The event may fire off the render thread, so InvokeAsync runs the refresh on the
                // component's dispatcher. DataGrid must already be bound by the time this runs.
                InvokeAsync(() => DataGrid.RefreshDataAsync());
            }
        });
    }

    [Inject] private MatrixState Matrix { get; set; } = null!;

    [Inject] private IDbContextFactory<AutoflowDbContext> DbContextFactory { get; set; } = null!;

    [Inject] private IDialogService DialogService { get; set; } = null!;

    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
}
