/*
 * Shows a flow's event logs for one node kind in a paged Fluent data grid, filtered by the
 * selected category, task, filter status and operation type. On initialization it derives the
 * filter state from the category index and builds the items provider. For each grid request, the
 * provider opens a fresh event database context, applies the filters, then counts, sorts and
 * pages. The flow's export and event notifications are subscribed there and removed in Dispose.
 * Event batches that fully match the current filters are passed to the rate limiter built by
 * Debounce, which resets the grid to its first page.
 */
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk.Automation;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Flow.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Lantern.FluentUI;
using Welrevel.Extensions;

namespace Norvilio.Autorun.Components.Flow.DataView;
public partial class TargetDataView:ComponentBase, IDisposable
{
    private FluentDataGrid<AutoflowEventLog>? DataGrid;
    [Inject] private MatrixState State { get; set; }
    [Inject] private Lantern.ILanternApp App { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; }
    [Parameter] public Autoflow Flow { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter] public AutoflowNodeKind NodeKind { get; set; }
    private PaginationState Pagination = new PaginationState { ItemsPerPage = 20 };
    private readonly RateLimiter _rateLimiter = RateLimiter.Debounce(2000);
    private GridItemsProvider<AutoflowEventLog> ItemsProvider;
    private List<AutoflowEventLog> CurrentItems;
    private List<string> Categories = new();
    /// <summary>
    /// Shared index into FilterStatuses for Filter and Qualify nodes, and into OperationTypes for
    /// every other node kind; UpdateFilterState reads it.
    /// </summary>
    private int CategoryIndex;
    private MatrixOperationType SelectedOperationType;
    private FilterStatus SelectedFilterStatus;
    private long? SelectedTaskId;
    private MatrixPlatformApiSupports PlatformSupports;
    private List<MatrixOperationType> OperationTypes = new List<MatrixOperationType>();
    private List<FilterStatus> FilterStatuses = new List<FilterStatus>();
    private TargetRole TargetRole;
    private TargetType TargetType= TargetType.Default;
    protected override void OnInitialized()
    {
        PlatformSupports = Flow.PlatformSupports;
        // BuildCategories runs before UpdateFilterState because that method indexes FilterStatuses
        // or OperationTypes with CategoryIndex; for a Filter or Qualify node, an empty
        // FilterStatuses would throw there.
        BuildCategories();
        UpdateFilterState();
        InitItemProvider();
        Flow.ExportCompleted += OnExportCompleted;
        Flow.ExportStarting += OnExportStarting;
        Flow.Events += OnEvent;
        // Re-renders when the total count changes so controls reading LastPageIndex update;
        // InvokeAsync moves the call onto the renderer's context.
        Pagination.TotalItemCountChanged += (sender, eventArgs) => { InvokeAsync(StateHasChanged); };
    }
    private void InitItemProvider()
    {
        ItemsProvider = async req =>
        {
            // Each grid request opens and disposes its own context, and AsNoTracking keeps the
            // read-only rows out of the change tracker.
            using var db = Flow.CreateEventDbContext();
            IQueryable<AutoflowEventLog> tempItems;
            // Pending lists events from every node except Touch, whatever this view's NodeKind is;
            // other statuses list only this view's node kind. The status itself is still applied
            // below, since Pending is not All.
            if (SelectedFilterStatus == FilterStatus.Pending)
            {
                tempItems = db.EventLogs
                    .AsNoTracking()
                    .Where(x => x.NodeKind != AutoflowNodeKind.Touch);
            }
            else
            {
                tempItems = db.EventLogs
                    .AsNoTracking()
                    .Where(x => x.NodeKind == NodeKind);
            }
            if (SelectedTaskId != null)
            {
                tempItems = tempItems.Where(x => x.TaskId == SelectedTaskId);
            }
            if (SelectedFilterStatus != FilterStatus.All)
            {
                tempItems = tempItems.Where(x => x.FilterStatus == SelectedFilterStatus);
            }
            if (SelectedOperationType != MatrixOperationType.None)
            {
                tempItems = tempItems.Where(x => x.OperationType == SelectedOperationType);
            }

            // Counted after filtering but before ordering and paging, so the page count covers all
            // matching rows, not just this page.
            var totalCount = await tempItems.CountAsync(req.CancellationToken).ConfigureAwait(false);
            if (req.GetSortByProperties().Count == 0)
            {
                // With no sort column chosen, rows come highest Id first, giving Skip and Take a
                // defined order.
                tempItems = tempItems.OrderByDescending(x => x.Id);
            }
            else
            {
                tempItems= req.ApplySorting(tempItems);
            }
            // StartIndex comes from the grid: with 20 rows per page, page index 2 gives StartIndex
            // 40 and rows 41 to 60 of the ordered result.
            var items = await tempItems.Skip(req.StartIndex).Take(Pagination.ItemsPerPage).ToListAsync(req.CancellationToken).ConfigureAwait(false);
            CurrentItems?.Clear();
            CurrentItems = items;
            return GridItemsProviderResult.From(items: CurrentItems, totalItemCount: totalCount);
        };
    }
    private async Task CategoryIndexChanged(int index)
    {
        // Choosing the already selected category returns without reloading the grid.
        if (CategoryIndex == index) return;
        CategoryIndex = index;
        UpdateFilterState();
        await DataGrid!.RefreshDataAsync(true);
    }
    private async Task TaskChanged(long? id)
    {
        // A null id removes the task filter on the next load.
        SelectedTaskId = id;
        await DataGrid!.RefreshDataAsync(true);
    }
    private void UpdateFilterState()
    {
        // Filter and Qualify nodes use the category as a filter status; other nodes use it as an
        // operation type, and only SendMessage switches the target type to Channel.
        if (NodeKind == AutoflowNodeKind.Filter || NodeKind == AutoflowNodeKind.Qualify)
        {
            SelectedFilterStatus = FilterStatuses[CategoryIndex];
        }
        else
        {
            // With no operation types, SelectedOperationType keeps its previous value and the
            // target type is still derived from it.
            if (OperationTypes.Count > 0)
            {
                SelectedOperationType = OperationTypes[CategoryIndex];
            }
            if (SelectedOperationType == MatrixOperationType.SendMessage)
            {
                TargetType = TargetType.Channel;
            }
            else
            {
                TargetType = TargetType.Default;
            }
        }
    }

    private void NextPage()
    {
        // Returns without changing the page when already on or past the last page.
        if (Pagination.CurrentPageIndex >= Pagination.LastPageIndex) return;
        Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex + 1);
    }
    private void ToFirstPage()
    {
        if (Pagination.CurrentPageIndex == 0) return;
        Pagination.SetCurrentPageIndexAsync(0);
    }
    private void ToLastPage()
    {
        // LastPageIndex is null while the total item count is unknown, so there is no last page to
        // jump to yet.
        if (Pagination.LastPageIndex is null) return;
        if (Pagination.CurrentPageIndex >= Pagination.LastPageIndex) return;
        Pagination.SetCurrentPageIndexAsync(Pagination.LastPageIndex.Value);
    }
    private void PreviousPage()
    {
        if (Pagination.CurrentPageIndex == 0) return;
        Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex - 1);
    }

    private void OnExportCompleted(string error)
    {
        // Export start and completion only trigger a re-render, marshalled through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }
    private void OnExportStarting()
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnEvent(IReadOnlyList<AutoflowEventLog> events)
    {
        // Batches are ignored while the app is not active.
        if (!App.IsActive) return;
        // The nodes the grid's query lists: every non-Touch node for Pending, else this view's.
        bool OtherNode(AutoflowEventLog x) => SelectedFilterStatus == FilterStatus.Pending ? x.NodeKind == AutoflowNodeKind.Touch : x.NodeKind != NodeKind;
        // The grid refreshes only when every event in the batch matches the current node, task,
        // operation type and filter status; one mismatch skips the whole batch. Example: with task
        // 7 selected, a batch holding tasks 7 and 8 is ignored.
        if (SelectedTaskId is not null)
        {
            if (events.Any(x => OtherNode(x) || x.TaskId != SelectedTaskId.Value)) return;
        }
        else
        {
            if (events.Any(OtherNode)) return;
        }
        if (SelectedOperationType != MatrixOperationType.None && events.Any(x => x.OperationType != SelectedOperationType)) return;
        if (SelectedFilterStatus != FilterStatus.All && events.Any(x => x.FilterStatus != SelectedFilterStatus)) return;
        if (DataGrid is null) return;
        // The reset to page 0 runs through InvokeAsync on the renderer's context and, under the
        // default ordering, shows the highest Ids first.
        _rateLimiter.Invoke(() =>
        {
            InvokeAsync(async () =>
            {
                await Pagination.SetCurrentPageIndexAsync(0);
            });
        });
    }

    public void Dispose()
    {
        // Removes the handlers so the flow stops calling into this component after disposal; the
        // limiter is disposed with it.
        Flow.ExportCompleted -= OnExportCompleted;
        Flow.ExportStarting -= OnExportStarting;
        Flow.Events -= OnEvent;
        _rateLimiter.Dispose();
    }
}
