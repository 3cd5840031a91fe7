/*
 * Feeds a Fluent UI data grid with the risk records of one account, read from a new database
 * context on each grid request. OnInitialized binds the provider method. That method filters
 * records by the Account parameter's Id, applies the grid's sort or newest lockout first, and
 * converts stored Unix-second timestamps into DateTimeOffset values for display. Every matching
 * row is returned, so the total count equals the list length.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using SourceGeneration.ChangeTracking;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Accounts;

public partial class AccountRiskDataView
{
    [Parameter] public MatrixAccount? Account { get; set; }

    [Inject] MatrixState Matrix { get; set; } = null!;

    [Inject] IDbContextFactory<AutoflowDbContext> DbContextFactory { get; set; } = null!;

    [Inject] IDialogService DialogService { get; set; } = null!;

    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    FluentDataGrid<RiskItem> DataGrid = null!;

    GridItemsProvider<RiskItem> ItemsProvider = null!;

    protected override void OnInitialized()
    {
        // The grid invokes this provider whenever it needs rows.
        ItemsProvider = CreateProvider;
    }

    async ValueTask<GridItemsProviderResult<RiskItem>> CreateProvider(GridItemsProviderRequest<RiskItem> req)
    {
        var now = DateTimeOffset.UtcNow;
        var nowUnix = now.ToUnixTimeSeconds();
        // The context lives only for this call and is disposed when the method returns.
        using var ctx = DbContextFactory.CreateDbContext();
        // Account is assumed non-null once the grid asks for data.
        var queryItems = ctx.RiskRecords.AsNoTracking().Where(x => x.AccountId == Account!.Id).Select(x => new RiskItem
        {
            Id = x.Id,
            OperationType = x.OperationType,
            LockReason = x.LockReason,
            Severity = x.Severity,
            LockoutAt = x.LockoutAt,
            LockoutEndAt = x.LockoutEndAt,
            IsUnlocked = x.IsUnlocked
        });
        if (req.GetSortByProperties().Count > 0)
        {
            queryItems = req.ApplySorting(queryItems);
        }
        else
        {
            // With no grid sort, the newest lockouts come first.
            queryItems = queryItems.OrderByDescending(x => x.LockoutAt);
        }
        var items = await queryItems.ToListAsync(req.CancellationToken);

        foreach (var item in items)
        {
            // The conversion runs in memory after the query. For example, a LockoutAt of 0 becomes
            // 1970-01-01 00:00 UTC.
            item.Lockout = DateTimeOffset.FromUnixTimeSeconds(item.LockoutAt);
            item.LockoutEnd = DateTimeOffset.FromUnixTimeSeconds(item.LockoutEndAt);
        }
        return GridItemsProviderResult.From(
               items: items,
            totalItemCount: items.Count);
    }

    /// <summary>
    /// Holds the projected row. The raw seconds fields serve querying and sorting, and the
    /// DateTimeOffset fields are filled afterward.
    /// </summary>
    class RiskItem
    {
        public int Id { get; set; }

        public bool IsUnlocked { get; set; }

        public MatrixOperationType OperationType { get; set; }

        public LockoutReason LockReason { get; set; }

        public RiskSeverity Severity { get; set; }

        public long LockoutAt { get; set; }

        public long LockoutEndAt { get; set; }

        public DateTimeOffset Lockout { get; set; }

        public DateTimeOffset LockoutEnd { get; set; }

    }

}
