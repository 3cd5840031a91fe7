/*
 * Renders a dialog with one social group's details and lets the user switch that group's filter
 * status between Allow and Deny. BuildRenderTree hands four fragment methods to FluentDialogBody,
 * which draw the title (avatar and name), a title action that opens the group's profile, the
 * action buttons, and a body with timestamps, status, score and the group's event log. Every
 * render method and both status handlers read the shared Group field, so it must be non-null
 * before the first render. The handlers write the new status through an event DbContext created
 * from Content.Flow, then close the dialog through the cascaded DialogInstance.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Lantern.Components;
using Lantern.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using SourceGeneration.ActionDispatcher;
using Lantern;

namespace Norvilio.Autorun.Components.Flow.DataView;

public partial class GroupDetailDialog : ComponentBase
{
    /// <summary>
    /// Options passed to the dialog as its Content parameter. Flow is required because the handlers
    /// use it to create the event DbContext and Open uses its PlatformId to build the profile URL.
    /// </summary>
    public class GroupDetailDialogOptions
    {
        public required Autoflow Flow { get; set; }
        public SocialGroup? Group { get; set; }
        public long GroupId { get; set; }
    }

    /// <summary>
    /// Supplied by the enclosing dialog host. All three close paths (Allow, Deny and the close
    /// button) dereference it with the null-forgiving operator, so the component is only usable
    /// inside a dialog.
    /// </summary>
    [CascadingParameter]
    public IDialogInstance? DialogInstance { get; set; }

    [Parameter]
    public GroupDetailDialogOptions? Content { get; set; }


    /// <summary>
    /// Shared by every render method and handler; declared non-null with null!, so rendering
    /// dereferences it without checks.
    /// </summary>
    private SocialGroup Group = null!;

    private async Task Allow()
    {
        // Allow writes this one value to the database and the in-memory group, so both record the
        // same time.
        long ts = DateTime.UtcNow.ToUnixTimeSeconds();

        // ExecuteUpdateAsync runs a set-based update of this group's row in the database and does
        // not touch tracked entities. The reason is reset to None so the status row stops showing a
        // denial reason in parentheses.
        await using var db = Content!.Flow!.CreateEventDbContext();
        await db.GroupFilterStates.Where(x => x.GroupId == Group.Id).ExecuteUpdateAsync(setter => setter
            .SetProperty(x => x.FilterStatus, FilterStatus.Allow)
            .SetProperty(x => x.FilteredAt, ts)
            .SetProperty(x => x.DeniedReason, FilterDeniedReason.None));

        // Mirrors the database change on the in-memory group, so views holding this same object
        // can show the new status without reloading. Only status and time are passed to With, so
        // this call does not reset the local denied reason.
        Group.SetFilterState(Group.States.With(
            filterStatus: FilterStatus.Allow,
            filteredAt: ts));

        // Closing comes last, after both updates have finished, so the dialog never closes on a
        // write that is still pending.
        await DialogInstance!.CloseAsync();
    }

    private async Task Deny()
    {
        // Same timestamp rule as Allow; FilteredAt stays above zero after this, which the body
        // uses to decide whether to show the filter-time row.
        long ts = DateTime.UtcNow.ToUnixTimeSeconds();

        await using var db = Content!.Flow!.CreateEventDbContext();
        // Set-based update of every filter-state row with this GroupId; if no row matches, nothing
        // is written and no error is raised. MarkAsNotTargetGroup makes the status row show a
        // reason in parentheses.
        await db.GroupFilterStates.Where(x => x.GroupId == Group.Id).ExecuteUpdateAsync(setter => setter
            .SetProperty(x => x.FilterStatus, FilterStatus.Deny)
            .SetProperty(x => x.FilteredAt, ts)
            .SetProperty(x => x.DeniedReason, FilterDeniedReason.MarkAsNotTargetGroup));

        await DialogInstance!.CloseAsync();
    }

    private void Open()
    {
        // GetProfileUrl may yield null for a group or platform with no profile link, in which case
        // the button does nothing.
        var url = Group.GetProfileUrl(Content!.Flow.PlatformId);
        if (url is not null)
            Invoker.Invoke(() => Shell.Open(url));
    }

    [Inject]
    private ActionInvoker Invoker { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are literals shared across all fragment methods (0 to 98) and must stay
    /// fixed per source location, because Blazor diffs render trees by them; renumbering one call
    /// without the others can make updates patch the wrong node.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<FluentDialogBody>(0);
        __builder.AddAttribute(1, "TitleTemplate", (RenderFragment)RenderTitle);
        __builder.AddAttribute(19, "TitleActionTemplate", (RenderFragment)RenderTitleAction);
        __builder.AddAttribute(25, "ActionTemplate", (RenderFragment)RenderActions);
        __builder.AddAttribute(47, "ChildContent", (RenderFragment)RenderBody);
        __builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex items-center gap-2 select-text");

        // The onerror handler swaps in a local placeholder image and then clears itself, so a
        // failing placeholder cannot trigger the handler again in a loop.
        if (Group.AvatarUrl is not null)
        {
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "class", "w-8 h-8 min-w-8 rounded-full bg-gray-300 border-gray-200 border-1");
            builder.AddAttribute(6, "crossorigin", "anonymous");
            builder.AddAttribute(7, "src", Group.AvatarUrl);
            builder.AddAttribute(8, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
            builder.CloseElement();
        }

        // With both names the title shows the name plus a muted "@username" line. Otherwise it
        // falls back in order: Name, then Username without the "@", then the numeric Id; for
        // example Name null and Username "abc" gives plain "abc".
        if (Group.Name is not null && Group.Username is not null)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "text-base");
            builder.AddContent(11, Group.Name);
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "text-base text-muted");
            builder.AddContent(15, "@" + Group.Username);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "text-base");
            builder.AddContent(18, Group.Name ?? Group.Username ?? Group.Id.ToString());
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderTitleAction(RenderTreeBuilder builder)
    {
        // Icon-only transparent button in the title bar; clicking it runs Open.
        builder.OpenComponent<FluentButton>(20);
        builder.AddComponentParameter(21, "IconOnly", true);
        builder.AddComponentParameter(22, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
        builder.AddComponentParameter(23, "IconEnd", (Icon)new Size20.Open());
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Open));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "flex gap-3 w-full");

        // The two conditions are complementary, so exactly one status button appears: Allow shows
        // the deny button, while Deny, None or Evaluating show the allow button.
        if (Group.FilterStatus == FilterStatus.Allow)
        {
            builder.OpenComponent<FluentButton>(28);
            builder.AddComponentParameter(29, "BackgroundColor", "var(--color-error)");
            builder.AddComponentParameter(30, "Color", "white");
            builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Deny));
            builder.AddAttribute(32, "ChildContent", (RenderFragment)(b => b.AddContent(33, "这不是我的目标群组")));
            builder.CloseComponent();
        }

        if (Group.FilterStatus != FilterStatus.Allow)
        {
            builder.OpenComponent<FluentButton>(34);
            builder.AddComponentParameter(35, "BackgroundColor", "var(--color-success)");
            builder.AddComponentParameter(36, "Color", "white");
            builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Allow));
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(b => b.AddContent(39, "这是我的目标群组")));
            builder.CloseComponent();
        }

        builder.OpenComponent<FluentSpacer>(40);
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(42);
        builder.AddComponentParameter(43, "Class", "w-20");
        // Closes without changing any filter state.
        builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance!.CloseAsync()));
        builder.AddAttribute(45, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(46, "关闭")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "flex flex-col gap-3");

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "flex flex-col");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "description-list grid grid-cols-2 gap-x-12");

        builder.OpenElement(54, "dl");
        builder.AddMarkupContent(55, "<dt>首次采集</dt>");
        builder.OpenElement(56, "dd");
        builder.AddContent(57, UnixTimeExtensions.ToDisplayRecentTime(Group.CreatedAt));
        builder.CloseElement();
        builder.CloseElement();

        // A FilteredAt of zero is read as "never filtered", so the row is left out rather than
        // showing the epoch.
        if (Group.FilteredAt > 0)
        {
            builder.OpenElement(58, "dl");
            builder.AddMarkupContent(59, "<dt>筛选时间</dt>");
            builder.OpenElement(60, "dd");
            builder.AddContent(61, UnixTimeExtensions.ToDisplayRecentTime(Group.FilteredAt));
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(62, "dl");
        builder.AddMarkupContent(63, "<dt>筛选状态</dt>");
        // A denied reason other than None is appended in parentheses, for example "Deny (reason
        // text)"; both branches color the text the same way by status.
        if (Group.FilterDeniedReason != FilterDeniedReason.None)
        {
            builder.OpenElement(64, "dd");
            builder.AddAttribute(65, "style", StyleExtensions.GetColorStyle(Group.FilterStatus));
            builder.AddContent(66, Group.FilterStatus.ToDisplayText() + " (" + Group.FilterDeniedReason.ToDisplayText() + ")");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(67, "dd");
            builder.AddAttribute(68, "style", StyleExtensions.GetColorStyle(Group.FilterStatus));
            builder.AddContent(69, Group.FilterStatus.ToDisplayText());
            builder.CloseElement();
        }
        builder.CloseElement();

        // Shown only when a score exists; a value of 85 renders as "85%".
        if (Group.FilterScore.HasValue)
        {
            builder.OpenElement(70, "dl");
            builder.AddMarkupContent(71, "<dt>AI 评估</dt>");
            builder.OpenElement(72, "dd");
            builder.AddContent(73, $"{Group.FilterScore}%");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(74, "<div class=\"border-t-1 border-gray-200\"></div>");

        // The log list and its trailing separator render only when Events has entries, so an empty
        // list leaves just the divider above.
        if (Events.Count > 0)
        {
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "flex flex-col gap-2 p-2 scroll-container max-h-50 min-h-20");

            // Items have no key, so on re-render Blazor matches them by position rather than by
            // identity.
            foreach (var x in Events)
            {
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "flex items-center text-sm gap-2");

                builder.OpenElement(79, "div");
                builder.AddContent(80, x.NodeKind.ToDisplayText());
                builder.CloseElement();

                // Search and Discover entries show their operation type; Search entries also show
                // the keyword when one was recorded.
                if (x.NodeKind == AutoflowNodeKind.Search)
                {
                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "text-muted");
                    builder.AddContent(83, "(来自 : " + x.OperationType.ToDisplayText() + ")");
                    builder.CloseElement();

                    if (x.Keyword is not null)
                    {
                        builder.OpenElement(84, "div");
                        builder.AddAttribute(85, "class", "text-muted");
                        builder.AddContent(86, "(关键词 : " + x.Keyword + ")");
                        builder.CloseElement();
                    }
                }
                else if (x.NodeKind == AutoflowNodeKind.Discover)
                {
                    builder.OpenElement(87, "div");
                    builder.AddAttribute(88, "class", "text-muted");
                    builder.AddContent(89, "(来自 : " + x.OperationType.ToDisplayText() + ")");
                    builder.CloseElement();
                }
                else if (x.NodeKind == AutoflowNodeKind.RuleFilter || x.NodeKind == AutoflowNodeKind.AIFilter)
                {
                    // Filter entries with status None show only the node kind and time; the switch
                    // below therefore maps the remaining statuses, with any value outside the
                    // three named ones falling back to muted text.
                    if (x.FilterStatus != FilterStatus.None)
                    {
                        var statusClass = x.FilterStatus switch
                        {
                            FilterStatus.Allow => "text-success",
                            FilterStatus.Deny => "text-error",
                            FilterStatus.Evaluating => "text-accent",
                            _ => "text-muted"
                        };

                        builder.OpenElement(90, "span");
                        builder.AddAttribute(91, "class", statusClass);
                        builder.AddContent(92, x.FilterStatus.ToDisplayText());
                        builder.CloseElement();
                    }
                }

                builder.OpenComponent<FluentSpacer>(93);
                builder.CloseComponent();

                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "text-muted");
                builder.AddContent(97, UnixTimeExtensions.ToDisplayRecentTime(x.CreatedAt));
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(98, "<div class=\"border-t-1 border-gray-200\"></div>");
        }

        builder.CloseElement();
    }
}

// 对当前群组的全部日志
public partial class GroupDetailDialog
{
    /// <summary>
    /// Holds the group's event log entries shown in the body; the body iterates it in list order.
    /// </summary>
    private readonly List<AutoflowEventLog> Events = [];
}
