/*
 * Renders a clickable card summarising one scheduled flow task, and opens ScheduledFlowTaskDialog
 * for that task when the card is clicked. OnInitialized captures the task's flow and hands the
 * task to change tracking. BuildRenderTree builds the card shell, and BuildContent fills it with
 * the platform icon, the business scope, a status badge, the start and trigger texts, the run
 * count and the last and next trigger times. The dialog is given this same Task object rather than
 * a copy, so anything the dialog changes acts on the object this card renders.
 */
using Norvilio.Components;
using Welrevel.Extensions.Blazor;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Norvilio.MatrixFramework.Flow.Schedule;
using SourceGeneration.ChangeTracking;

namespace Norvilio.Autorun.Components.Schedule;

public partial class ScheduledFlowTaskCard : StateComponentBase
{
    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// Set once from Task.Flow in OnInitialized and then read by BuildContent. A later reassignment
    /// of Task.Flow, or a new Task parameter, does not refresh it.
    /// </summary>
    private Autoflow Flow;

    [Parameter]
    public AutoflowScheduledTask Task { get; set; }

    protected override void OnInitialized()
    {
        Flow = Task.Flow;

        // Watch receives the first Task object with ChangeTrackingScope.Cascading. Like Flow, this
        // is not redone if the parameter later points to another task.
        Watch(Task, ChangeTrackingScope.Cascading);
    }

    private Task OpenDialog() => DialogService.ShowDialogAsync<ScheduledFlowTaskDialog>(Open);

    /// <summary>
    /// Sets up the dialog as modal and 850 px wide with a fixed title, and passes the card's Task
    /// under the parameter name Content.
    /// </summary>
    private void Open(DialogOptions options)
    {
        options.Header.Title = "修改运营计划";
        options.Modal = true;
        options.Width = "850px";
        options.Parameters.Add("Content", Task);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentCard>(0);
        builder.AddComponentParameter(1, "Class", "flex flex-col cursor-pointer");
        // The click handler is created with this component as its receiver, so the card re-renders
        // once the task from OpenDialog completes.
        builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex flex-col gap-2 text-text");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex gap-3 items-center mb-1");
        builder.OpenComponent<FluentIcon<Icon>>(8);
        builder.AddComponentParameter(9, "Style", "display:flex");
        builder.AddComponentParameter(10, "Value", SocialPlatformIcons.Colored.GetIcon(Flow.PlatformId));
        builder.AddComponentParameter(11, "Color", (Color?)Color.Neutral);
        builder.CloseComponent();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "text-base font-semibold");
        builder.AddContent(15, Flow.BusinessScope.Name);
        builder.CloseElement();
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "px-2 py-[2px] text-xs rounded-full border-1 border-slate-300 bg-slate-100");
        builder.AddContent(19, Flow.BusinessScope.BusinessType.ToString());
        builder.CloseElement();
        builder.OpenComponent<FluentSpacer>(21);
        builder.CloseComponent();
        // Exactly one badge is shown. The checks run in order: disabled wins over expired, and
        // only a task that is neither is shown as enabled. Each branch has its own sequence number
        // so the renderer can tell the branches apart.
        if (Task.IsDisabled)
        {
            builder.AddMarkupContent(22, "<div class=\"py-1 px-3 rounded-full bg-error text-white text-xs\">已禁用</div>");
        }
        else if (Task.IsExpired)
        {
            builder.AddMarkupContent(23, "<div class=\"py-1 px-3 rounded-full bg-gray-500 text-white text-xs\">已到期</div>");
        }
        else
        {
            builder.AddMarkupContent(24, "<div class=\"py-1 px-3 rounded-full bg-success text-white text-xs\">已启用</div>");
        }
        builder.CloseElement();

        builder.OpenElement(26, "p");
        builder.AddContent(27, Task.StartParameters.GetNodeKinds().ToDisplayFullText(Flow.BusinessScope.BusinessType));
        builder.CloseElement();
        builder.OpenElement(29, "p");
        builder.AddContent(30, Task.Trigger.ToDisplayText());
        builder.CloseElement();
        builder.OpenElement(32, "p");
        builder.AddMarkupContent(33, "已累计运行 ");
        builder.AddContent(34, Task.ExecutedCount);
        builder.AddMarkupContent(35, " 次");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(36, "<div class=\"border-t-1 border-gray-200 my-4\"></div>");

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "flex items-center gap-3 text-muted");
        if (Task.LastExecutedAt.HasValue)
        {
            builder.OpenElement(39, "div");
            // LastExecutedAt is converted to the running process's local time zone, then formatted
            // as year-month-day hour:minute.
            builder.AddContent(40, $"最近触发 {Task.LastExecutedAt.Value.LocalDateTime:yyyy-MM-dd HH:mm}");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(41, "<div>尚未运行</div>");
        }
        builder.OpenComponent<FluentSpacer>(42);
        builder.CloseComponent();
        // Unlike the last-run slot, a missing NextAt renders nothing, which leaves only the spacer
        // on the right.
        if (Task.NextAt.HasValue)
        {
            builder.OpenElement(43, "div");
            builder.AddContent(44, $"下次触发 {Task.NextAt.Value.LocalDateTime:yyyy-MM-dd HH:mm}");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
