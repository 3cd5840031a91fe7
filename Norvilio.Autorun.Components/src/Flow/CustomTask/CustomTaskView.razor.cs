/*
 * Renders the custom-task page for one Autoflow: a tab group picks the status filter, a button
 * opens a create dialog, and a data grid lists tasks with per-status target counts. The grid pulls
 * rows through ItemsProvider, which reads SelectedTaskStatus, so any filter change must go through
 * UpdateFilterStatus before the grid is refreshed. DataGrid is set only once the grid has
 * rendered, which is why every refresh path checks it for null first. Creating a task, or closing
 * the detail dialog without cancelling, forces a reload so new rows and counts appear.
 */
using System.Linq.Expressions;
using Norvilio.Autorun.Components.Business;
using Norvilio.Components;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Norvilio.MatrixFramework.Flow.Customers;
using Norvilio.Identity.Client;
using Norvilio.MatrixFramework.Flow.Groups;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Flow.CustomTask;

public partial class CustomTaskView : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree after the grid renders; it is null before
    /// that, so callers skip the refresh when it is missing.
    /// </summary>
    private FluentDataGrid<CustomTaskItem> DataGrid;

    /// <summary>
    /// Source of the task list and counts; its BusinessScope decides how Users tasks are labelled,
    /// and the same instance is passed into both dialogs.
    /// </summary>
    [Parameter]
    public Autoflow Flow { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// Built once in OnInitialized and handed to the grid; each call reruns the whole query with
    /// whatever SelectedTaskStatus holds at that moment.
    /// </summary>
    private GridItemsProvider<CustomTaskItem> ItemsProvider;
    private List<CustomTaskItem> CurrentItems;

    /// <summary>
    /// Tab index: UpdateFilterStatus maps 0 to Pending and 1 to Completed. Both fields start on the
    /// Pending tab, so they agree before the first render.
    /// </summary>
    private int SelectedTaskStatusIndex = 0;
    private AutoflowCustomTaskStatus SelectedTaskStatus = AutoflowCustomTaskStatus.Pending;

    /// <summary>
    /// Loads every matching task on each grid request; the request's paging fields are not read, so
    /// the whole list comes back in one result.
    /// </summary>
    protected override void OnInitialized()
    {
        // Runs before ItemsProvider exists, so the first grid request already filters on the
        // status that matches the initial tab index.
        UpdateFilterStatus();
        ItemsProvider = async request =>
        {
            // Task.Run moves the query and its awaits onto the thread pool; the finished list is
            // kept in CurrentItems and then returned to the grid.
            CurrentItems = (await Task.Run(async () =>
            {
                // Each task costs three count queries, so 20 tasks means 60 count calls per load.
                // The completed column counts the Completed targets.
                var items = await Flow.EnumerateCustomTasks(SelectedTaskStatus).Select(async (AutoflowCustomTaskInfo x, CancellationToken _) => new CustomTaskItem
                {
                    Id = x.TaskId,
                    Type = x.Type,
                    Status = x.Status,
                    CreatedAt = x.CreationTime,
                    IsFilterAllowed = x.IsFilterAllowed,
                    TargetPendingCount = await Flow.QueryCustomTaskCount(x.TaskId, AutoflowCustomTaskStatus.Pending),
                    TargetCompletedCount = await Flow.QueryCustomTaskCount(x.TaskId, AutoflowCustomTaskStatus.Completed),
                    TargetFailedCount = await Flow.QueryCustomTaskCount(x.TaskId, AutoflowCustomTaskStatus.Failed)
                }).ToListAsync();
                // Newest first unless the grid requests a column sort.
                return request.ApplySorting(items.OrderByDescending(x => x.CreatedAt).AsQueryable()).ToList();
            }))!;
            // Passing the list's own count as the total tells the grid there are no further items
            // to fetch.
            return GridItemsProviderResult.From(CurrentItems, CurrentItems.Count);
        };
    }

    private async Task Create()
    {
        // Flow goes to the create dialog as its Content parameter.
        var result = await DialogService.ShowDialogAsync<CustomTaskCreateDialog>(options =>
        {
            options.Header.Title = "创建任务";
            options.Modal = true;
            options.Width = "600px";
            options.Parameters.Add("Content", Flow);
        });
        // Passing true forces the provider to run again even though the grid's request itself has
        // not changed.
        if (!result.Cancelled && DataGrid != null)
            await DataGrid.RefreshDataAsync(true);
    }

    private async Task OnRowClick(CustomTaskItem item)
    {
        // The detail dialog gets the flow together with the clicked row, whose counts come from
        // the last load and are not queried again.
        var result = await DialogService.ShowDialogAsync<CustomTaskDetailDialog>(options =>
        {
            options.Header.Title = "任务详情";
            options.Modal = true;
            options.Width = "600px";
            options.Parameters.Add("Content", new CustomTaskDetailDialog.CustomTaskDetailDialogOptions { Flow = Flow, Task = item });
        });
        if (!result.Cancelled && DataGrid != null)
            await DataGrid.RefreshDataAsync(true);
    }

    private Task StatusIndexChanged(int index)
    {
        // Reselecting the current tab does nothing, which avoids a reload that would repeat every
        // count query.
        if (SelectedTaskStatusIndex == index)
            return Task.CompletedTask;
        SelectedTaskStatusIndex = index;
        // The status must be updated before the refresh because the provider reads
        // SelectedTaskStatus when it runs.
        UpdateFilterStatus();

        if (DataGrid == null)
            return Task.CompletedTask;
        return  DataGrid.RefreshDataAsync(true);
    }

    private void UpdateFilterStatus()
    {
        // Any index other than 0 or 1 leaves SelectedTaskStatus at its previous value.
        if (SelectedTaskStatusIndex == 0)
            SelectedTaskStatus = AutoflowCustomTaskStatus.Pending;
        else if (SelectedTaskStatusIndex == 1)
            SelectedTaskStatus = AutoflowCustomTaskStatus.Completed;
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff frames. The layout
    /// is a toolbar row holding the status tabs and the create button, with the grid filling the
    /// space below it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Tab order must match UpdateFilterStatus: the first label selects the Pending filter and
        // the second selects Completed.
        IReadOnlyList<string> statusTabs = ["待处理", "已完成"];

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex w-full h-full min-h-0");
        builder.AddAttribute(2, "style", Style);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex flex-col w-full h-full min-w-0");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center gap-3 py-2 border-b-1 border-gray-200 px-4");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flex gap-3 items-center");
        builder.OpenComponent<TabButtonGroup>(9);
        builder.AddComponentParameter(10, "Items", statusTabs);
        builder.AddComponentParameter(11, "ItemMinWidth", "70px");
        builder.AddComponentParameter(12, "SelectedIndex", (int?)SelectedTaskStatusIndex);
        builder.AddComponentParameter(13, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, StatusIndexChanged));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "flex gap-3 items-center");
        builder.OpenComponent<FluentButton>(16);
        builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
        builder.AddComponentParameter(18, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(19, "IconStart", (Icon)new Icons.Regular.Size20.Add());
        builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "创建任务")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "w-full h-full scroll-container pt-3 px-2 select-text min-w-0");
        builder.AddAttribute(23, "style", "overflow-x:auto");
        builder.OpenComponent<FluentDataGrid<CustomTaskItem>>(24);
        builder.AddComponentParameter(25, "ItemsProvider", ItemsProvider);
        builder.AddComponentParameter(26, "Class", "w-full h-full");
        builder.AddComponentParameter(27, "ShowHover", true);
        builder.AddComponentParameter(28, "OnRowClick", EventCallback.Factory.Create<FluentDataGridRow<CustomTaskItem>>(this, row => OnRowClick(row.Item)));
        builder.AddComponentParameter(29, "RowSize", DataGridRowSize.Medium);
        builder.AddComponentParameter(30, "EmptyContent", (RenderFragment)(content => content.AddMarkupContent(0,
            "<div class=\"flex items-center justify-center w-full h-full pb-10 font-medium text-base text-muted\">暂无数据</div>")));
        builder.AddComponentParameter(31, "ChildContent", (RenderFragment)BuildColumns);
        // Captures the grid instance after rendering, which gives StatusIndexChanged, Create and
        // OnRowClick something to refresh.
        builder.AddComponentReferenceCapture(32, value => DataGrid = (FluentDataGrid<CustomTaskItem>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Columns in display order are status, task type, the three target counts and creation time.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<CustomTaskItem, string>>(0);
        builder.AddComponentParameter(1, "Title", "状态");
        builder.AddComponentParameter(2, "Property", (Expression<Func<CustomTaskItem, string>>)(x => x.Status.ToDisplayText()));
        builder.AddComponentParameter(3, "Align", DataGridCellAlignment.Center);
        builder.AddComponentParameter(4, "Width", "80px");
        builder.AddComponentParameter(5, "MinWidth", "80px");
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<CustomTaskItem>>(6);
        builder.AddComponentParameter(7, "Title", "任务类型");
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment<CustomTaskItem>)RenderTaskType);
        builder.CloseComponent();

        // Sequences 9, 10 and 11 keep the three count columns apart in the parent frame.
        AddCountColumn(builder, 9, x => x.TargetPendingCount, "待处理");
        AddCountColumn(builder, 10, x => x.TargetCompletedCount, "已完成");
        AddCountColumn(builder, 11, x => x.TargetFailedCount, "已失败");

        builder.OpenComponent<PropertyColumn<CustomTaskItem, string>>(12);
        builder.AddComponentParameter(13, "Property", (Expression<Func<CustomTaskItem, string>>)(x => x.CreatedAt.ToDisplayDateTime()));
        builder.AddComponentParameter(14, "Title", "创建时间");
        builder.AddComponentParameter(15, "Align", DataGridCellAlignment.Center);
        // The cell shows formatted text, but sorting uses the raw CreatedAt value, so rows are
        // ordered by timestamp rather than by string. The provider applies this sort through
        // ApplySorting.
        builder.AddComponentParameter(16, "SortBy", GridSort<CustomTaskItem>.ByAscending(x => x.CreatedAt));
        builder.CloseComponent();
    }

    /// <summary>
    /// OpenRegion starts a fresh sequence space, so the same numbers 0 to 6 are reused on every
    /// call without clashing with the sibling columns.
    /// </summary>
    private static void AddCountColumn(RenderTreeBuilder builder, int sequence, Expression<Func<CustomTaskItem, int>> property, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<PropertyColumn<CustomTaskItem, int>>(0);
        builder.AddComponentParameter(1, "Property", property);
        builder.AddComponentParameter(2, "Title", title);
        builder.AddComponentParameter(3, "Align", DataGridCellAlignment.Center);
        // Count columns are sortable, and the integer property expression gives numeric rather
        // than textual ordering.
        builder.AddComponentParameter(4, "Sortable", (bool?)true);
        builder.AddComponentParameter(5, "Width", "80px");
        builder.AddComponentParameter(6, "MinWidth", "80px");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds the task-type cell from a label chosen by the task type, followed by a span whose
    /// text depends on IsFilterAllowed.
    /// </summary>
    private RenderFragment RenderTaskType(CustomTaskItem item) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex gap-1 items-center");
        // Each branch uses its own sequence number, 2 to 5, so a label change between renders
        // diffs correctly. A type outside the three listed gets no label, only the trailing span.
        if (item.Type == AutoflowCustomTaskType.Groups)
        {
            builder.AddMarkupContent(2, "<span>导入小组</span>");
        }
        else if (item.Type == AutoflowCustomTaskType.Customers)
        {
            builder.AddMarkupContent(3, "<span>导入客户</span>");
        }
        else if (item.Type == AutoflowCustomTaskType.Users)
        {
            // Users tasks are labelled as customer imports under a B2B business and as peer
            // imports otherwise.
            if (Flow.BusinessScope.BusinessType == BusinessType.B2B)
                builder.AddMarkupContent(4, "<span>导入客户</span>");
            else
                builder.AddMarkupContent(5, "<span>导入同行</span>");
        }
        builder.OpenElement(6, "span");
        builder.AddContent(7, item.IsFilterAllowed ? "(标记为筛选通过)" : "(需筛选)");
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Flattened grid row filled once per load from AutoflowCustomTaskInfo plus three count
    /// queries; it is also the object the detail dialog receives.
    /// </summary>
    public class CustomTaskItem
    {
        public long Id { get; set; }
        public AutoflowCustomTaskType Type { get; set; }
        public AutoflowCustomTaskStatus Status { get; set; }
        /// <summary>
        /// Raw creation value, used for the default newest-first order and for the column sort, and
        /// formatted only for display.
        /// </summary>
        public long CreatedAt { get; set; }
        public bool IsFilterAllowed { get; set; }
        public int TargetPendingCount { get; set; }
        public int TargetCompletedCount { get; set; }
        public int TargetFailedCount { get; set; }
    }
}
