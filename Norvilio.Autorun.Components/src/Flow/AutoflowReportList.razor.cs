/*
 * Shows the run reports of one flow as a paged grid and opens a report dialog when a row is
 * clicked. The grid pulls each page through LoadItemsAsync, which opens a database context from
 * the flow, counts all reports, sorts them and reads one page. The footer's page buttons move the
 * shared PaginationState, and its count and page label are redrawn when the total changes. When a
 * task of this flow reaches Completed or a later status, the grid reloads its data.
 */
using Norvilio.Autorun.Components.Flows;
using System.Linq.Expressions;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;
using static Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Flow;
#pragma warning disable BL0005 // Component parameter should not be set outside of its component.

/// <summary>
/// Renders its markup by hand in BuildRenderTree; the grid, the pagination state and the
/// task-status subscription all come together here.
/// </summary>
public class AutoflowReportList : StateComponentBase
{
    /// <summary>
    /// Supplies the report database context, the Id used to match task events and open dialogs, and
    /// the business type used to show node text.
    /// </summary>
    [Parameter]
    public required Norvilio.MatrixFramework.Flow.Autoflow Flow { get; set; }

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree; TaskManager_Received uses it to reload
    /// the grid.
    /// </summary>
    private FluentDataGrid<ReportItem> DataGrid = null!;
    private GridItemsProvider<ReportItem> ItemsProvider = null!;
    /// <summary>
    /// Shared by the grid and the footer buttons; ItemsPerPage also sets the Take size in
    /// LoadItemsAsync.
    /// </summary>
    private PaginationState Pagination = new PaginationState() { ItemsPerPage = 20 };

    protected override void OnInitialized()
    {
        // Assigned once so the grid gets the same delegate instance on every render.
        ItemsProvider = LoadItemsAsync;
        // The footer's total and page label read from Pagination, so this component must redraw
        // when the grid reports a new total.
        Pagination.TotalItemCountChanged += Pagination_TotalItemCountChanged;
        SubscribeAction<MatrixTaskStatusChangedEvent>(TaskManager_Received, false);
    }

    private Task Open(FluentDataGridRow<ReportItem> row)
    {
        if (row.Item is null)
        {
            return Task.CompletedTask;
        }

        // Passes the flow's Id together with the clicked report's Id, so the dialog can show that
        // one report.
        return DialogService.ShowFlowReportDialogAsync(Flow.Id, row.Item.Id);
    }

    private void NextPage()
    {
        // Stops at the last page; the renderer also disables the button there.
        if (Pagination.CurrentPageIndex >= Pagination.LastPageIndex)
        {
            return;
        }
        Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex + 1);
    }

    private void ToFirstPage()
    {
        if (Pagination.CurrentPageIndex == 0)
        {
            return;
        }
        Pagination.SetCurrentPageIndexAsync(0);
    }

    private void ToLastPage()
    {
        // LastPageIndex stays null until a total is known, so it is checked before the cast below.
        if (Pagination.LastPageIndex is null || Pagination.CurrentPageIndex >= Pagination.LastPageIndex)
        {
            return;
        }
        Pagination.SetCurrentPageIndexAsync((int)Pagination.LastPageIndex);
    }

    private void PreviousPage()
    {
        if (Pagination.CurrentPageIndex == 0)
        {
            return;
        }
        Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex - 1);
    }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// The sequence numbers are fixed per source position so that Blazor can diff renders; a new
    /// element needs its own unique number, and existing numbers should not be reused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col w-full h-full min-w-0");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-full h-full scroll-container pt-3 pl-4 pr-6 select-text");
        builder.AddAttribute(4, "style", "overflow-x:auto");
        builder.OpenComponent<FluentDataGrid<ReportItem>>(5);
        builder.AddComponentParameter(6, "ItemsProvider", ItemsProvider);
        builder.AddComponentParameter(7, "Class", "w-full h-full");
        builder.AddComponentParameter(8, "ShowHover", true);
        builder.AddComponentParameter(9, "OnRowClick", EventCallback.Factory.Create<FluentDataGridRow<ReportItem>>(this, Open));
        builder.AddComponentParameter(10, "Pagination", Pagination);
        builder.AddComponentParameter(11, "RowSize", DataGridRowSize.Medium);
        // Each column is a TemplateColumn whose cell fragment gets the row's ReportItem as
        // context.
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(columns =>
        {
            columns.OpenComponent<TemplateColumn<ReportItem>>(13);
            columns.AddComponentParameter(14, "Title", "名称");
            columns.AddComponentParameter(15, "Width", "150px");
            columns.AddComponentParameter(16, "ChildContent", (RenderFragment<ReportItem>)(context => cell =>
            {
                // Labels the row by its run number: No 7 reads as the seventh run report.
                cell.AddContent(17, $"第 {context.No} 次运行报告");
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<ReportItem>>(18);
            columns.AddComponentParameter(19, "Title", "计划");
            columns.AddComponentParameter(20, "Align", DataGridCellAlignment.Center);
            columns.AddComponentParameter(21, "Width", "80px");
            columns.AddComponentParameter(22, "MinWidth", "80px");
            columns.AddComponentParameter(23, "ChildContent", (RenderFragment<ReportItem>)(context => cell =>
            {
                cell.AddContent(24, context.IsScheduled.ToDisplayText());
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<ReportItem>>(25);
            columns.AddComponentParameter(26, "Title", "流程");
            columns.AddComponentParameter(27, "ChildContent", (RenderFragment<ReportItem>)(context => cell =>
            {
                // Turns the node flags into text for the flow's business type.
                cell.AddContent(28, context.Nodes.ToDisplayFullText(Flow.BusinessScope.BusinessType));
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<ReportItem>>(29);
            columns.AddComponentParameter(30, "Title", "开始时间");
            columns.AddComponentParameter(31, "Width", "100px");
            columns.AddComponentParameter(32, "ChildContent", (RenderFragment<ReportItem>)(context => cell =>
            {
                // StartedAt holds Unix time and is shown relative to now.
                cell.AddContent(33, UnixTimeExtensions.ToDisplayRecentTime(context.StartedAt));
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<ReportItem>>(34);
            columns.AddComponentParameter(35, "Title", "用时");
            columns.AddComponentParameter(36, "Width", "100px");
            columns.AddComponentParameter(37, "ChildContent", (RenderFragment<ReportItem>)(context => cell =>
            {
                // Shows the duration from GetTimeSpan, which is zero for a run that has not ended.
                cell.AddContent(38, UnixTimeExtensions.ToDisplayText(context.GetTimeSpan()));
            }));
            columns.CloseComponent();
        }));
        // Keeps the grid instance so that task events can call RefreshDataAsync on it.
        builder.AddComponentReferenceCapture(39, value => DataGrid = (FluentDataGrid<ReportItem>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "flex items-center gap-4 px-4 min-h-10 border-t-1 border-gray-200");
        builder.OpenComponent<FluentSpacer>(42);
        builder.CloseComponent();

        builder.OpenElement(43, "div");
        // Shows the total count that the grid set on Pagination from LoadItemsAsync.
        builder.AddContent(44, $"共 {Pagination.TotalItemCount} 条");
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "flex items-center");

        builder.OpenComponent<FluentButton>(47);
        builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToFirstPage));
        builder.AddComponentParameter(49, "IconOnly", true);
        builder.AddComponentParameter(50, "Disabled", Pagination.CurrentPageIndex == 0);
        builder.AddComponentParameter(51, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(52, "IconStart", (Icon)new Icons.Regular.Size20.ChevronDoubleLeft());
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(53);
        builder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
        builder.AddComponentParameter(55, "IconOnly", true);
        builder.AddComponentParameter(56, "Disabled", Pagination.CurrentPageIndex == 0);
        builder.AddComponentParameter(57, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(58, "IconStart", (Icon)new Icons.Regular.Size20.ChevronLeft());
        builder.CloseComponent();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "px-3");
        // Page indexes start at zero, so index 2 of last index 4 reads "3 / 5"; with no total yet
        // it reads "1 / 1".
        builder.AddContent(61, $"{Pagination.CurrentPageIndex + 1} / {(Pagination.LastPageIndex ?? 0) + 1}");
        builder.CloseElement();

        builder.OpenComponent<FluentButton>(62);
        builder.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
        builder.AddComponentParameter(64, "IconOnly", true);
        builder.AddComponentParameter(65, "Disabled", Pagination.CurrentPageIndex == Pagination.LastPageIndex);
        builder.AddComponentParameter(66, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(67, "IconStart", (Icon)new Icons.Regular.Size20.ChevronRight());
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(68);
        builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToLastPage));
        builder.AddComponentParameter(70, "IconOnly", true);
        builder.AddComponentParameter(71, "Disabled", Pagination.CurrentPageIndex >= Pagination.LastPageIndex);
        builder.AddComponentParameter(72, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(73, "IconStart", (Icon)new Icons.Regular.Size20.ChevronDoubleRight());
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private async ValueTask<GridItemsProviderResult<ReportItem>> LoadItemsAsync(GridItemsProviderRequest<ReportItem> req)
    {
        // The context is disposed when the method returns, which is why the page is read into a
        // list before then.
        using var db = Flow.CreateEventDbContext();
        // Projects only the columns the grid shows and skips change tracking, since the rows are
        // read-only.
        IQueryable<ReportItem> query = db.Reports.AsNoTracking().Select(x => new ReportItem()
        {
            Id = x.Id,
            No = x.No,
            IsScheduled = x.IsScheduled,
            Nodes = x.Nodes,
            StartedAt = x.StartedAt,
            EndedAt = x.EndedAt
        });

        // Counts the whole report set before sorting and paging, so the footer total covers every
        // report and not just one page.
        var total = await query.CountAsync(req.CancellationToken);

        // With no sort column chosen, the newest runs come first.
        if (req.GetSortByProperties().Count == 0)
        {
            query = query.OrderByDescending(x => x.StartedAt);
        }
        else
        {
            query = req.ApplySorting(query);
        }

        // Reads one page from the grid's start index, for example StartIndex 40 with 20 per page
        // returns reports 41 to 60, the page at index 2.
        var items = await query.Skip(req.StartIndex).Take(Pagination.ItemsPerPage).ToListAsync(req.CancellationToken);

        return new GridItemsProviderResult<ReportItem>
        {
            Items = items,
            TotalItemCount = total
        };
    }

    private void Pagination_TotalItemCountChanged(object? sender, TotalItemCountChangedEventArgs eventArgs)
    {
        // InvokeAsync runs the re-render on the component's dispatcher, so the footer draws the
        // new total and page count.
        InvokeAsync(StateHasChanged);
    }

    private void TaskManager_Received(MatrixTaskStatusChangedEvent action)
    {
        // Reacts only to tasks of this flow whose status is Completed or later in the enum order,
        // which is when a new or finished report can exist.
        if (action.Task is AutoflowTask flowTask
            && flowTask.Flow.Id == Flow.Id
            && flowTask.Status >= MatrixTaskStatus.Completed)
        {
            // The event can arrive off the render dispatcher, so the reload is sent through
            // InvokeAsync.
            InvokeAsync(() =>
            {
                return DataGrid.RefreshDataAsync(false);
            });
        }
    }

    /// <summary>
    /// Holds one report row as read by the projection in LoadItemsAsync; nothing writes it after
    /// creation.
    /// </summary>
    private class ReportItem
    {
        public long Id { get; init; }

        public int No { get; init; }

        public bool IsScheduled { get; init; }

        public long StartedAt { get; init; }

        public long EndedAt { get; init; }

        public AutoflowNodeKind Nodes { get; init; }

        public TimeSpan GetTimeSpan()
        {
            // An EndedAt of 0 marks a run that has not ended, so its duration is zero; with
            // StartedAt 1000 and EndedAt 1090 the result is 90 seconds.
            if (EndedAt != 0)
            {
                return TimeSpan.FromSeconds(EndedAt - StartedAt);
            }
            else
            {
                return TimeSpan.Zero;
            }
        }
    }
}
