/*
 * Shows a flow's social groups in a paged, sortable grid, one filter status at a time, read
 * straight from the flow's data database. The tab index picks the status, and the items provider
 * queries the rows for that status on each page request. On startup the component subscribes to
 * the flow's export and event notifications. Export notifications redraw the component, and
 * matching events refresh the grid through the rate limiter. Dispose removes those flow
 * subscriptions.
 */
using System.Threading.Tasks;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk.Automation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using SourceGeneration.ChangeTracking;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Norvilio.MatrixFramework.Flow.Stores;
using Lantern;
using Microsoft.FluentUI.AspNetCore.Components.Extensions;
using Welrevel.Extensions;


namespace Norvilio.Autorun.Components.Flow.DataView;

public partial class GroupDataView : ComponentBase, IDisposable
{
	[Parameter] public Autoflow Flow { get; set; }

	MatrixPlatformApiSupports PlatformSupports;

	[Inject] ILanternApp App { get; set; }

	FluentDataGrid<SocialGroup> DataGrid;
	GridItemsProvider<SocialGroup> ItemsProvider;

	[Parameter] public string Class { get; set; }

	[Parameter] public string Style { get; set; }

	PaginationState Pagination = new() { ItemsPerPage = 20 };

	List<SocialGroup> CurrentItems;

	int FilterStatusIndex;
	FilterStatus FilterStatus;

	int PendingCount;
	int AllowCount;
	int DenyCount;
	int ReviewCount;

	readonly RateLimiter _rateLimiter = RateLimiter.Debounce(2000);

	protected override void OnInitialized()
	{
		PlatformSupports = Flow.PlatformSupports;
		UpdateFilterStatus();
		SetItemProvider();
		Flow.ExportCompleted += OnExportCompleted;
		Flow.ExportStarting += OnExportStarting;
		Flow.Events += OnEvent;
		Pagination.TotalItemCountChanged += (_, _) => InvokeAsync(StateHasChanged);
		UpdateCountAsync(CancellationToken.None);
	}

	void SetItemProvider()
	{
		// The row count is taken before paging so the pager sees the full total. With no grid
		// sort, rows are ordered newest FilteredAt first and paged on the entity query. With a
		// grid sort, the sort and paging apply to the projected groups instead. With StartIndex 40
		// and page size 20, rows 41 to 60 are returned.
		ItemsProvider = async req =>
		{
			const int pageSize = 20;
			using var db = Flow.DataDbFactory.CreateDbContext();
			IQueryable<GroupFilterStateEntity> query = db.GroupFilterStates.AsNoTracking()
				.Where(x => x.FlowId == Flow.Id && x.FilterStatus == FilterStatus);
			var totalCount = await query.CountAsync(req.CancellationToken).ConfigureAwait(false);
			if (req.GetSortByProperties().Count == 0)
				query = query.OrderByDescending(x => x.FilteredAt).Skip(req.StartIndex).Take(pageSize);
			IQueryable<SocialGroup> items = query.Select(SocialGroup.SelectExpression);
			if (req.GetSortByProperties().Count > 0)
				items = req.ApplySorting(items).Skip(req.StartIndex).Take(pageSize);
			CurrentItems = await items.ToListAsync(req.CancellationToken).ConfigureAwait(false);

			return GridItemsProviderResult.From<SocialGroup>(CurrentItems, (int)totalCount);
		};
	}

	Task StatusIndexChanged(int index)
	{
		// Picking the tab that is already shown does not query again.
		if (FilterStatusIndex == index) return Task.CompletedTask;

		FilterStatusIndex = index;
		UpdateFilterStatus();
		return DataGrid.RefreshDataAsync(true);
	}

	void UpdateFilterStatus()
	{
		// Index 0 is Pending, 1 is Review and 2 is Allow; any other value, such as 3 or -1, falls
		// to Deny.
		if (FilterStatusIndex == 0)
			FilterStatus = FilterStatus.Pending;
		else if (FilterStatusIndex == 1)
			FilterStatus = FilterStatus.Review;
		else if (FilterStatusIndex == 2)
			FilterStatus = FilterStatus.Allow;
		else
			FilterStatus = FilterStatus.Deny;
	}

	void NextPage()
	{
		// While LastPageIndex is null the comparison is false, so the index still advances.
		if (Pagination.CurrentPageIndex >= Pagination.LastPageIndex) return;
		Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex + 1);
	}

	void ToFirstPage()
	{
		if (Pagination.CurrentPageIndex == 0) return;
		Pagination.SetCurrentPageIndexAsync(0);
	}

	void ToLastPage()
	{
		// LastPageIndex stays null until a total count is known, so the jump is skipped until
		// then.
		if (Pagination.LastPageIndex is null || Pagination.CurrentPageIndex >= Pagination.LastPageIndex) return;
		Pagination.SetCurrentPageIndexAsync(Pagination.LastPageIndex.Value);
	}

	void PreviousPage()
	{
		if (Pagination.CurrentPageIndex == 0) return;
		Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex - 1);
	}

	void OnExportCompleted(string error)
	{
		InvokeAsync(StateHasChanged);
	}

	void OnExportStarting()
	{
		InvokeAsync(StateHasChanged);
	}

	void OnEvent(IReadOnlyList<AutoflowEventLog> events)
	{
		if (!App.IsActive) return;
		// The refresh happens only if every event in the batch is for groups and carries the
		// status being shown.
		if (events.Any(x => x.TargetType == TargetType.User || x.NodeKind == AutoflowNodeKind.GroupMember 
		                                                           || x.FilterStatus != FilterStatus)) return;
		// Refresh data for target
		if (DataGrid is null) return;
		// Refreshes go through the shared rate limiter, and InvokeAsync runs them on the
		// component's dispatcher.
		_rateLimiter.Invoke(() => InvokeAsync(() => DataGrid.RefreshDataAsync()));
	}

	public void Dispose()
	{
		// Unhooks the three flow handlers attached in OnInitialized, then disposes the rate
		// limiter.
		Flow.Events -= OnEvent;
		Flow.ExportCompleted -= OnExportCompleted;
		Flow.ExportStarting -= OnExportStarting;
		_rateLimiter.Dispose();
	}

}
