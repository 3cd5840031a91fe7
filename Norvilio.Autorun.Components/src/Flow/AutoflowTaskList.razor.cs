/*
 * Shows a selectable list of a flow's recorded runs, with an "all data" entry at the top that
 * clears the selection. On initialization it subscribes to task status events and loads run
 * reports from the flow's event database into Tasks. BuildRenderTree renders Tasks. Clicks go
 * through Select or Reset, which update SelectedItem and raise SelectedItemChanged so a parent can
 * bind to it. Status events add newly running tasks to the front of Tasks or clear their running
 * flag, then queue a re-render.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Flow;

/// <summary>
/// 自动化任务列表组件，展示 Autoflow 生成的任务。
/// </summary>
public class AutoflowTaskList : StateComponentBase
{
    /// <summary>
    /// 本地化器服务。
    /// </summary>
    [Inject]
    private IStringLocalizer Localizer { get; set; } = default!;

    /// <summary>
    /// 数据库上下文工厂。
    /// </summary>
    [Inject]
    private IDbContextFactory<MatrixLogDbContext> DbFactory { get; set; } = default!;

    /// <summary>
    /// Source of the report database (CreateEventDbContext), the running task and the business type
    /// used for node text; read during initialization, so it must be set before then.
    /// </summary>
    [Parameter]
    public Autoflow Flow
    {
        get;
        set;
    }

    /// <summary>
    /// Bit flags used to filter reports; None shows every report, any other value keeps reports
    /// sharing at least one flag.
    /// </summary>
    [Parameter]
    public AutoflowNodeKind NodeKind
    {
        get;
        set;
    }

    /// <summary>
    /// Id of the highlighted run, or null when the "all data" entry is in effect; two-way bindable
    /// with SelectedItemChanged.
    /// </summary>
    [Parameter]
    public long? SelectedItem
    {
        get;
        set;
    }

    [Parameter]
    public EventCallback<long?> SelectedItemChanged
    {
        get;
        set;
    }
    /// <summary>
    /// Raises the callback only when the id actually changes, so repeated clicks on the same row do
    /// not notify the parent again.
    /// </summary>
    private Task Select(long id)
    {
        if (SelectedItem != id)
        {
            SelectedItem = id;
            return SelectedItemChanged.InvokeAsync(id);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Clears the selection and notifies with the default value null, skipping the callback when
    /// nothing was selected.
    /// </summary>
    private Task Reset()
    {
        if (SelectedItem != null)
        {
            SelectedItem = default;
            return SelectedItemChanged.InvokeAsync();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Row model built either from a stored report or from a live task event.
    /// </summary>
    private class TaskItem
    {
        public long Id;

        /// <summary>
        /// Unix seconds, matching ToUnixTimeSeconds in the status handler; EndedAt is 0 while a run
        /// has not finished.
        /// </summary>
        public long StartedAt;

        public long EndedAt;

        public AutoflowNodeKind Nodes;

        public string? Code;

        public string? NodeText;

        public bool Running;
    }

    /// <summary>
    /// Rendered in order, so index 0 is the newest run; both the initial load and the status
    /// handler write it.
    /// </summary>
    private List<TaskItem> Tasks = [];

    /// <summary>
    /// Lists the flow's runs that ran the node, newest first, and follows the runs that start.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Subscribing before the database query lets runs that start during loading still reach
        // the handler, which skips ids already in the list.
        SubscribeAction<MatrixTaskStatusChangedEvent>(OnTaskStatusChanged, false);
        await using var db = Flow.CreateEventDbContext();
        var reports = await db.Reports.AsNoTracking().OrderByDescending(x => x.StartedAt).ToListAsync();
        // Example: with NodeKind holding only flag A, a report whose Nodes are A|B passes because
        // the AND is non-zero. Running requires both an unfinished report and a match with the
        // flow's current running task.
        Tasks = [.. reports.Where(x => NodeKind == AutoflowNodeKind.None || (x.Nodes & NodeKind) != 0).Select(x => new TaskItem
        {
            Id = x.Id, StartedAt = x.StartedAt, EndedAt = x.EndedAt, Nodes = x.Nodes, Code = x.Nodes.ToDisplayCode(),
            NodeText = x.Nodes.ToDisplayFullText(Flow.BusinessScope.BusinessType), Running = x.EndedAt == 0 && Flow.RunningTask?.Id == x.Id,
        })];
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex flex-col w-full h-full");
        __builder.OpenElement(2, "button");
        __builder.AddAttribute(3, "class", "flex flex-col justify-center gap-3 px-4 py-2 text-left transition-all hover:bg-slate-100 hover:cursor-pointer");
        __builder.AddAttribute<MouseEventArgs>(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Reset)));
        __builder.AddMarkupContent(5, "<div class=\"h-8 flex items-center text-sm font-semibold\">全部数据</div>");
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\r\n    <div class=\"border-t-1 border-gray-200\"></div>\r\n    ");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "flex flex-col w-full h-full scroll-container text-text");
        __builder.AddAttribute(9, "style", "scrollbar-gutter:auto");

        foreach (var item in Tasks)
        {
            // Drives the data-state attribute, which the data-[state=active] class uses to
            // highlight the selected row.
            var state = item.Id == SelectedItem;

            __builder.OpenElement(10, "button");
            __builder.AddAttribute(11, "class", "flex flex-col gap-4 px-4 pt-4 pb-3 text-left transition-all hover:bg-slate-100 data-[state=active]:bg-slate-200 hover:cursor-pointer");
            __builder.AddAttribute(12, "data-state", state ? "active" : "inactive");
            // The lambda captures this iteration's item, so each button selects its own id.
            __builder.AddAttribute<MouseEventArgs>(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(item.Id)));

            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "flex items-center gap-3 justify-between");

            // Running rows show a fixed label instead of the start time.
            if (item.Running)
            {
                __builder.AddMarkupContent(16, "<div class=\"text-sm font-semibold text-text whitespace-nowrap\">当前运行</div>");
            }
            else
            {
                __builder.OpenElement(17, "div");
                __builder.AddAttribute(18, "class", "text-sm font-semibold text-text whitespace-nowrap");
                __builder.AddContent(19, item.StartedAt.ToDisplayRecentTime());
                __builder.CloseElement();
            }

            if (item.Code != null)
            {
                // The id links the code element to the FluentTooltip Anchor below, which shows the
                // full node text on hover.
                var id = $"task-{item.Id}";
                __builder.OpenElement(20, "div");
                __builder.AddAttribute(21, "id", id);
                __builder.AddAttribute(22, "class", "text-muted text-[13px]");
                __builder.AddContent(23, item.Code);
                __builder.CloseElement();

                __builder.AddMarkupContent(24, "\r\n                        ");
                __builder.OpenComponent<FluentTooltip>(25);
                __builder.AddComponentParameter(26, "Anchor", id);
                __builder.AddAttribute(27, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.AddContent(28, item.NodeText);
                }));

                __builder.CloseComponent();
            }
            else if (item.EndedAt > 0 && (item.EndedAt - item.StartedAt) > 0)
            {
                // Shown only for finished runs without a code. Example: StartedAt 100 and EndedAt
                // 190 give a duration of 90 seconds; zero or negative spans show nothing.
                __builder.OpenElement(29, "div");
                __builder.AddAttribute(30, "class", "text-muted text-[13px]");
                __builder.AddContent(31, TimeSpan.FromSeconds(item.EndedAt - item.StartedAt).ToDisplayText());
                __builder.CloseElement();
            }

            __builder.CloseElement();

            __builder.CloseElement();

            __builder.AddMarkupContent(32, "\r\n            <div class=\"border-t-1 border-gray-200\"></div>");
        }

        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Only AutoflowTask events are handled; each change is followed by
    /// InvokeAsync(StateHasChanged) so the re-render runs on the renderer's synchronization
    /// context.
    /// </summary>
    private void OnTaskStatusChanged(MatrixTaskStatusChangedEvent action)
    {
        if (action.Task is AutoflowTask task)
        {
            if (task.Status == MatrixTaskStatus.Running)
            {
                // Skips a duplicate insert when the run is already listed.
                if (Tasks.Any(x => x.Id == task.Id))
                {
                    return;
                }

                // EndedAt stays 0 here, so a run added this way never shows a duration.
                Tasks.Insert(0, new TaskItem
                {
                    Id = task.Id,
                    StartedAt = task.StartedAt.ToUnixTimeSeconds(),
                    Nodes = task.Nodes,
                    Code = task.Nodes.ToDisplayCode(),
                    Running = true
                });

                _ = InvokeAsync(StateHasChanged);

                return;
            }

            // Treats every status ordered at or after Canceling as finished, which depends on the
            // enum's declared order.
            if (task.Status >= MatrixTaskStatus.Canceling)
            {
                var ep = Tasks.FirstOrDefault(x => x.Id == task.Id);

                if (ep != null)
                {
                    ep.Running = false;
                    _ = InvokeAsync(StateHasChanged);
                }
            }
        }
    }
}
