/*
 * Builds a modal dialog's body directly in a render tree. The left part is a grid of numbered
 * workflow step cards joined by arrow lines: collecting contacts, filtering them, intercepting
 * them and touching them, plus an optional second column for groups. The right part is a side
 * panel with pending-item, repeat-intercept and quick-set options, then confirm and cancel
 * buttons. Every checkbox reads its value from StartParameters and writes back through a lambda
 * wrapped in an EventCallback bound to this component, so each toggle mutates the shared
 * parameters object and triggers a re-render. On that re-render all active flags, arrow states,
 * disabled checkboxes and highlighted borders are recomputed. Flow and StartParameters are
 * dereferenced without null checks, so both must be assigned before the first render.
 */
using System;
using System.Linq.Expressions;
using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using CheckmarkIcon = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.Checkmark;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowStartB2BDialog : ComponentBase
{
    /// <summary>
    /// Dialog options supplied by the caller; this file reads only IsEditMode, which picks the
    /// label of the primary button.
    /// </summary>
    [Parameter] public AutoflowStartDialogOptions Content { get; set; } = null!;
    /// <summary>
    /// Cascaded by the hosting dialog; the cancel button closes the dialog through its CancelAsync.
    /// </summary>
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;
    /// <summary>
    /// Used here only to look up the cancel button's label by the "action.cancel" key.
    /// </summary>
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Starts true, so on the first renders every pending row in the side panel is shown, and each
    /// count label shows a placeholder text instead of a number.
    /// </summary>
    private bool Loading = true;

    /// <summary>
    /// Only PlatformSupports.SupportGroup is read here; it decides whether the repeat-intercept row
    /// for groups appears.
    /// </summary>
    Autoflow Flow = null!;
    /// <summary>
    /// Shared mutable state behind the whole dialog: every checkbox's value comes from here and
    /// every checkbox change is written straight back into it.
    /// </summary>
    AutoflowStartParameters StartParameters = null!;
    /// <summary>
    /// Passed as the Loading parameter of the primary button, so that button shows its busy state
    /// while this is true.
    /// </summary>
    bool _starting;

    /// <summary>
    /// Pending counts shown in the side panel. Any count above zero, like Loading, makes its row
    /// and section visible; with Loading false and a count of 0, the row is hidden.
    /// </summary>
    int BusinessFilterPendingCount = 0;
    int BusinessInterceptPendingCount = 0;
    /// <summary>
    /// The two repeat counts appear only inside labels; unlike the pending and import counts, they
    /// never decide whether a row is rendered.
    /// </summary>
    int BusinessInterceptRepeatCount = 0;
    int TouchPendingCount = 0;

    int GroupFilterPendingCount = 0;
    int GroupInterceptPendingCount = 0;
    int GroupInterceptRepeatCount = 0;

    int BusinessImportCount = 0;
    int GroupImportCount = 0;

    /// <summary>
    /// Raw markup for a thin horizontal rule, appended with AddMarkupContent so it is emitted as
    /// HTML rather than as escaped text.
    /// </summary>
    private const string DividerMarkup = "<div class=\"border-t-1 border-gray-200\"></div>";

    /// <summary>
    /// Both states keep the same one-pixel gray border. The active state adds a two-pixel accent
    /// outline with a negative offset, so the highlight is drawn inside the card and the card's
    /// size stays the same.
    /// </summary>
    private string GetNodeBorderColorClass(bool active)
    {
        return active ? "border-1 border-gray-200 outline-2 outline-accent outline-offset-[-2px]" : "border-1 border-gray-200";
    }

    /// <summary>
    /// Wraps the whole dialog content in FluentDialogBody, passing BuildDialogContent as its child
    /// fragment, so the content is rebuilt from current state on each render of the body.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildDialogContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the step graph and the side panel in one flex row. Branch conditions are derived
    /// from StartParameters on every call and drive which items, arrows and disabled states appear.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // Sequence numbers in this method are literal and unique per call site, which is what
        // Blazor's diffing keys on. Each helper call consumes one outer number and opens its own
        // region inside it, so new frames must take unused numbers here and not reuse existing
        // ones.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex w-full h-full ");
        builder.AddAttribute(2, "style", "max-height:calc(100vh - 120px)");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid w-full h-fit flex-1 scroll-container pr-5");
        // Without group search there are three columns: the intercept card, the arrow column and
        // the filter card. With group search a second arrow column and a wider group column are
        // added, and the first column narrows from 260px to 240px.
        builder.AddAttribute(5, "style", $"grid-template-columns: {(StartParameters.SupportSearchGroup == false ? "260px 32px 1fr" : "240px 32px 1fr 32px 340px")}; grid-auto-rows: auto;");

        builder.OpenElement(6, "div");
        // The collect card spans the first three columns of row 1, so the arrow and filter card
        // below it line up in column 3.
        builder.AddAttribute(7, "class", $"col-start-1 row-start-1 col-span-3 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(StartParameters.IsContactSearchActive)}");
        builder.AddMarkupContent(8, "<div class=\"text-sm font-semibold\">1. 采集客户</div>" + DividerMarkup);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex gap-3 flex-wrap");
        // Each search-type checkbox appears only when StartParameters reports support for that
        // type. Its change handler sets or clears just that one type on ContactSearch.
        if (StartParameters.SupportSearchUser)
        {
            RenderCheckbox(builder, 11, "搜索用户", StartParameters.ContactSearch.HasSearchType(ContactSearchType.User), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.User, x));
        }
        if (StartParameters.SupportSearchPage)
        {
            RenderCheckbox(builder, 12, "搜索公共主页", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Page), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Page, x));
        }
        if (StartParameters.SupportSearchPost)
        {
            RenderCheckbox(builder, 13, "搜索帖子", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Post), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Post, x));
        }
        if (StartParameters.SupportSearchTag)
        {
            RenderCheckbox(builder, 14, "搜索标签", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Tag), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Tag, x));
        }
        builder.CloseElement();
        builder.AddMarkupContent(15, DividerMarkup);
        // Disabled while contact search is inactive, so with no search type chosen this next-step
        // flag cannot be changed. The value expression is passed for the checkbox's binding.
        RenderCheckbox(builder, 16, "下一步：筛选", StartParameters.ContactSearch.AfterDoFilter, x => StartParameters.ContactSearch.AfterDoFilter = x,
            !StartParameters.IsContactSearchActive, () => StartParameters.ContactSearch.AfterDoFilter);
        builder.CloseElement();

        var businessFilterActive = StartParameters.IsBusinessFilterActive;
        // Search feeds the filter only when the next-step flag is set and the search step itself
        // is active. A set flag with no search type selected therefore draws an inactive arrow and
        // no "from this search" item.
        var contactSearchToFilter = StartParameters.ContactSearch.AfterDoFilter && StartParameters.IsContactSearchActive;

        // Vertical connector in row 2, column 3, from the collect card down to the filter card. It
        // is lit only when search hands its results to the filter.
        RenderArrowLine(builder, 17, "col-start-3 h-8", contactSearchToFilter, vertical: true, arrowEnd: true);
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", $"col-start-3 row-start-3 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(businessFilterActive)}");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "flex items-center justify-between");
        builder.AddMarkupContent(22, "<div class=\"text-sm font-semibold\">2. 筛选客户（AI识别）</div>");
        RenderTooltipIcon(builder, 23, "AI 将根据用户的昵称、签名、近期发帖内容等信息识别是否吻合你的业务描述");
        builder.CloseElement();
        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "flex item-center flex-wrap gap-2 text-sm");
        // Lists each source that currently feeds the filter: this search, business intercept
        // results, group intercept results, library pending items and imported tasks. When the
        // filter is inactive, a muted hint is shown instead of the list.
        if (businessFilterActive)
        {
            if (contactSearchToFilter)
            {
                RenderCheckedItem(builder, 26, "本次搜索的");
            }
            if (StartParameters.BusinessIntercept.AfterDoFilter && StartParameters.IsBusinessInterceptActive)
            {
                RenderCheckedItem(builder, 27, "本次截流的客户");
            }
            if (StartParameters.GroupIntercept.AfterDoFilter && StartParameters.IsGroupInterceptActive)
            {
                RenderCheckedItem(builder, 28, "本次截流的小组成员");
            }
            if (StartParameters.BusinessFilter.IncludePending)
            {
                RenderCheckedItem(builder, 29, "库中未筛选的");
            }
            if (StartParameters.BusinessFilter.IncludeImport)
            {
                RenderCheckedItem(builder, 30, "自定任务");
            }
        }
        else
        {
            RenderMutedText(builder, 31, "当前未选择筛选范围");
        }
        builder.CloseElement();
        builder.AddMarkupContent(32, DividerMarkup);
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "flex flex-row gap-3 flex-wrap");
        // Both next-step options of the filter are disabled while the filter is inactive, but
        // their stored values stay as they were.
        RenderCheckbox(builder, 35, "下一步：截流", StartParameters.BusinessFilter.AfterDoIntercept, x => StartParameters.BusinessFilter.AfterDoIntercept = x,
            !businessFilterActive, () => StartParameters.BusinessFilter.AfterDoIntercept);
        RenderCheckbox(builder, 36, "下一步：触达", StartParameters.BusinessFilter.AfterDoTouch, x => StartParameters.BusinessFilter.AfterDoTouch = x,
            !businessFilterActive, () => StartParameters.BusinessFilter.AfterDoTouch);
        builder.CloseElement();
        builder.CloseElement();

        // Column 2 of row 3 holds two horizontal connectors between the intercept card on the left
        // and the filter card on the right. The one lit by filter-to-intercept has an arrow at its
        // start, and the one lit by intercept-to-filter has an arrow at its end.
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "col-start-2 row-start-3 flex flex-col items-center py-10");
        RenderArrowLine(builder, 39, "w-8", StartParameters.BusinessFilter.AfterDoIntercept && StartParameters.IsBusinessFilterActive, arrowStart: true);
        RenderArrowLine(builder, 40, "w-8", StartParameters.BusinessIntercept.AfterDoFilter && StartParameters.IsBusinessInterceptActive, arrowEnd: true);
        builder.CloseElement();

        var businessInterceptActive = StartParameters.IsBusinessInterceptActive;
        // True when the intercept step has any source: the filter hands off to it, it includes
        // library pending items, or repeat intercept is allowed. Example: all three false makes
        // this false, so every intercept-type checkbox is disabled.
        var bussinessTouchActive = StartParameters.BusinessFilter.AfterDoIntercept && StartParameters.IsBusinessFilterActive || StartParameters.BusinessIntercept.IncludePending || StartParameters.BusinessIntercept.AllowRepeatIntercept;

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", $"col-start-1 row-start-3 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(businessInterceptActive)}");
        builder.AddMarkupContent(43, "<div class=\"text-sm font-semibold\">3. 截流客户</div>");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "flex item-center flex-wrap gap-2 text-sm");
        // Three display states. Active lists the sources. Inactive with a source shows the hint
        // that no intercept type is chosen. Inactive with no source shows the hint that no source
        // is chosen.
        if (businessInterceptActive)
        {
            if (StartParameters.BusinessFilter.AfterDoIntercept)
            {
                RenderCheckedItem(builder, 46, "本次筛选的");
            }
            if (StartParameters.BusinessIntercept.IncludePending)
            {
                RenderCheckedItem(builder, 47, "库中未截流的");
            }
            if (StartParameters.BusinessIntercept.AllowRepeatIntercept)
            {
                RenderCheckedItem(builder, 48, "截流历史客户");
            }
        }
        else if (bussinessTouchActive)
        {
            RenderMutedText(builder, 49, "当前未选择截流方式");
        }
        else
        {
            RenderMutedText(builder, 50, "当前未选择截流来源");
        }
        builder.CloseElement();
        builder.AddMarkupContent(51, DividerMarkup);
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "flex gap-3 flex-wrap");
        // Each intercept-type checkbox appears only if the platform supports that type, and is
        // disabled until at least one intercept source exists. This keeps a type from being picked
        // before anything can feed it.
        if (StartParameters.SupportInterceptFollower)
        {
            RenderCheckbox(builder, 54, "采集粉丝", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Follower), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Follower, x), !bussinessTouchActive);
        }
        if (StartParameters.SupportInterceptFollowing)
        {
            RenderCheckbox(builder, 55, "采集关注", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Following), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Following, x), !bussinessTouchActive);
        }
        if (StartParameters.SupportInterceptFriend)
        {
            RenderCheckbox(builder, 56, "采集好友", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Friend), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Friend, x), !bussinessTouchActive);
        }
        if (StartParameters.SupportInterceptSuggestedUser)
        {
            RenderCheckbox(builder, 57, "采集推荐", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.RecommendUser), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.RecommendUser, x), !bussinessTouchActive);
        }
        if (StartParameters.SupportInterceptPostLiker)
        {
            RenderCheckbox(builder, 58, "采集点赞", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.PostLiker), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.PostLiker, x), !bussinessTouchActive);
        }
        if (StartParameters.SupportInterceptPostComment)
        {
            RenderCheckbox(builder, 59, "采集评论", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.PostCommentator), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.PostCommentator, x), !bussinessTouchActive);
        }
        builder.CloseElement();
        builder.AddMarkupContent(60, DividerMarkup);
        // Disabled while intercept is inactive. When it is set and intercept is active, the filter
        // card lists intercepted contacts as a source and the matching arrow lights.
        RenderCheckbox(builder, 61, "下一步：筛选", StartParameters.BusinessIntercept.AfterDoFilter, x => StartParameters.BusinessIntercept.AfterDoFilter = x,
            !businessInterceptActive, () => StartParameters.BusinessIntercept.AfterDoFilter);
        builder.CloseElement();

        var touchActive = StartParameters.IsContactTouchActive;
        // The filter feeds touch only when its touch flag is set and the filter is active. This
        // single value drives both the row-4 arrow and the "filtered this run" item in the touch
        // card.
        var afterDoFilterEnabled = StartParameters.BusinessFilter.AfterDoTouch && StartParameters.IsBusinessFilterActive;
        // Touch has a source if the filter feeds it, or if it includes pending or imported
        // contacts. Only the first two are listed as checked items when touch is active.
        var touchState = afterDoFilterEnabled || StartParameters.ContactTouch.IncludePending || StartParameters.ContactTouch.IncludeImport;

        RenderArrowLine(builder, 62, "col-start-3 row-start-4 h-8", afterDoFilterEnabled, vertical: true, arrowEnd: true);
        builder.OpenElement(63, "div");
        // The touch card spans columns 1 to 3 of row 5, below the row-4 arrow in column 3.
        builder.AddAttribute(64, "class", $"col-start-1 col-span-3 row-start-5 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(touchActive)}");
        builder.AddMarkupContent(65, "<div class=\"text-sm font-semibold\">4. 触达客户</div>");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "flex item-center flex-wrap gap-2 text-sm");
        if (touchActive)
        {
            if (afterDoFilterEnabled)
            {
                RenderCheckedItem(builder, 68, "本次筛选的");
            }
            if (StartParameters.ContactTouch.IncludePending)
            {
                RenderCheckedItem(builder, 69, "库中未触达的");
            }
        }
        else if (touchState)
        {
            RenderMutedText(builder, 70, "未选择触达方式");
        }
        else
        {
            RenderMutedText(builder, 71, "未选择触达来源");
        }
        builder.CloseElement();
        builder.AddMarkupContent(72, DividerMarkup);
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "flex gap-2 flex-wrap");
        // Touch-type checkboxes follow the same rule as intercept types: each needs platform
        // support to appear, and all are disabled until touch has a source.
        if (StartParameters.SupportTouchDirectMessage)
        {
            RenderCheckbox(builder, 75, "私信", StartParameters.ContactTouch.HasType(TouchType.DirectMessage), x => StartParameters.ContactTouch.SetType(TouchType.DirectMessage, x), !touchState);
        }
        if (StartParameters.SupportTouchPostComment)
        {
            RenderCheckbox(builder, 76, "评论", StartParameters.ContactTouch.HasType(TouchType.PostComment), x => StartParameters.ContactTouch.SetType(TouchType.PostComment, x), !touchState);
        }
        if (StartParameters.SupportTouchFollow)
        {
            RenderCheckbox(builder, 77, "关注", StartParameters.ContactTouch.HasType(TouchType.UserFollow), x => StartParameters.ContactTouch.SetType(TouchType.UserFollow, x), !touchState);
        }
        if (StartParameters.SupportTouchPostLike)
        {
            RenderCheckbox(builder, 78, "点赞", StartParameters.ContactTouch.HasType(TouchType.PostLike), x => StartParameters.ContactTouch.SetType(TouchType.PostLike, x), !touchState);
        }
        builder.CloseElement();
        builder.CloseElement();

        // The group column is built only when group search is supported, matching the five-column
        // template chosen above. It places collect, filter and member-intercept cards in rows 1, 3
        // and 5 of column 5, with arrows in rows 2 and 4.
        if (StartParameters.SupportSearchGroup)
        {
            var groupSearchActive = StartParameters.IsGroupSearchActive;
            var groupSearchToFilter = StartParameters.GroupSearch.AfterDoFilter && groupSearchActive;
            // The group filter's active state is computed locally from search hand-off, import and
            // pending. This local value drives the border and the item list. The next-step
            // checkbox below takes its disabled state from StartParameters.IsGroupFilterActive.
            var groupFilterActive = groupSearchToFilter || StartParameters.GroupFilter.IncludeImport || StartParameters.GroupFilter.IncludePending;
            var groupInterceptActive = StartParameters.IsGroupInterceptActive;
            // Example: AfterDoIntercept set but with no search hand-off, import or pending, this
            // is false, so the row-4 arrow stays unlit and no "filtered this run" item appears.
            var groupFilterToIntercept = StartParameters.GroupFilter.AfterDoIntercept && groupFilterActive;

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", $"col-start-5 row-start-1 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(groupSearchActive)}");
            builder.AddMarkupContent(81, "<div class=\"text-sm font-semibold\">1. 采集小组</div>" + DividerMarkup);
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "flex flex-row gap-3 flex-wrap");
            // Group search offers a single search type, so this checkbox is shown without a
            // support check.
            RenderCheckbox(builder, 84, "搜索小组", StartParameters.GroupSearch.HasSearchType(GroupSearchType.Group), x => StartParameters.GroupSearch.SetSearchType(GroupSearchType.Group, x));
            builder.CloseElement();
            builder.AddMarkupContent(85, DividerMarkup);
            RenderCheckbox(builder, 86, "下一步：筛选", StartParameters.GroupSearch.AfterDoFilter, x => StartParameters.GroupSearch.AfterDoFilter = x,
                !StartParameters.IsGroupSearchActive, () => StartParameters.GroupSearch.AfterDoFilter);
            builder.CloseElement();

            RenderArrowLine(builder, 87, "col-start-5 row-start-2 h-8", groupSearchToFilter, vertical: true, arrowEnd: true);
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "col-start-5 row-start-3 flex flex-col");
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", $"col-start-5 row-start-3 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(groupFilterActive)}");
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "flex items-center justify-between");
            builder.AddMarkupContent(94, "<div class=\"text-sm font-semibold\">2. 筛选小组（AI识别）</div>");
            RenderTooltipIcon(builder, 95, "AI 将根据小组的名称、简介、以及近期发帖内容等信息识别是否吻合你的业务描述");
            builder.CloseElement();
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "flex item-center flex-wrap gap-2 text-sm");
            if (groupFilterActive)
            {
                if (StartParameters.GroupSearch.AfterDoFilter && StartParameters.IsGroupSearchActive)
                {
                    RenderCheckedItem(builder, 98, "本次搜索的");
                }
                if (StartParameters.GroupFilter.IncludePending)
                {
                    RenderCheckedItem(builder, 99, "库中未筛选的");
                }
                if (StartParameters.GroupFilter.IncludeImport)
                {
                    RenderCheckedItem(builder, 100, "自定任务");
                }
            }
            else
            {
                RenderMutedText(builder, 101, "当前未选择筛选范围");
            }
            builder.CloseElement();
            builder.AddMarkupContent(102, DividerMarkup);
            RenderCheckbox(builder, 103, "下一步：采集成员", StartParameters.GroupFilter.AfterDoIntercept, x => StartParameters.GroupFilter.AfterDoIntercept = x,
                !StartParameters.IsGroupFilterActive, () => StartParameters.GroupFilter.AfterDoIntercept);
            builder.CloseElement();
            builder.CloseElement();

            // Connector from the group filter card down to the member-intercept card; lit only
            // when the filter hands groups to member intercept.
            RenderArrowLine(builder, 104, "col-start-5 row-start-4 h-8", groupFilterToIntercept, vertical: true, arrowEnd: true);

            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", $"col-start-5 row-start-5 flex flex-col gap-3 p-3 rounded-lg {GetNodeBorderColorClass(groupInterceptActive)}");
            builder.AddMarkupContent(107, "<div class=\"text-sm font-semibold\">3. 采集小组成员</div>");
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "flex item-center flex-wrap gap-2 text-sm");
            // Lists member-intercept sources when active; otherwise a single muted hint replaces
            // the list, since no separate hint exists here for "type not chosen".
            if (groupInterceptActive)
            {
                if (groupFilterToIntercept)
                {
                    RenderCheckedItem(builder, 110, "本次筛选的");
                }
                if (StartParameters.GroupIntercept.IncludePending)
                {
                    RenderCheckedItem(builder, 111, "库中未截流的");
                }
                if (StartParameters.GroupIntercept.AllowRepeatIntercept)
                {
                    RenderCheckedItem(builder, 112, "截流历史小组");
                }
            }
            else
            {
                RenderMutedText(builder, 113, "未选择采集来源");
            }
            builder.CloseElement();
            builder.AddMarkupContent(114, DividerMarkup);
            // When set and group intercept is active, the business filter card lists intercepted
            // group members as a source, and the column-4 arrow lights.
            RenderCheckbox(builder, 115, "下一步：筛选成员", StartParameters.GroupIntercept.AfterDoFilter, x => StartParameters.GroupIntercept.AfterDoFilter = x,
                !StartParameters.IsGroupInterceptActive, () => StartParameters.GroupIntercept.AfterDoFilter);
            builder.CloseElement();

            // Column 4 of row 3 sits between the business filter card and the group column. Its
            // arrow has a fixed 140px height and is pushed to the bottom of the cell by
            // justify-end.
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "col-start-4 row-start-3 flex flex-col justify-end");
            RenderArrowLine(builder, 118, "w-8", StartParameters.GroupIntercept.AfterDoFilter && StartParameters.IsGroupInterceptActive, arrowStart: true, style: "height:140px;");
            builder.CloseElement();
        }
        builder.CloseElement();

        // Vertical rule separating the step graph from the side panel.
        builder.AddMarkupContent(119, "<div class=\"border-l-1 border-gray-300 h-full\"></div>");

        // Fixed-width side panel that does not shrink; its sections stack top to bottom.
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "flex flex-col w-70 gap-8 pl-5 shrink-0");
        // The pending section is rendered while loading or when any pending or import count is
        // positive. This outer check does not look at SupportSearchGroup, while the inner checks
        // for group rows do.
        if (Loading || BusinessFilterPendingCount > 0 || BusinessImportCount > 0 || BusinessInterceptPendingCount > 0 || TouchPendingCount > 0 || GroupFilterPendingCount > 0 || GroupImportCount > 0 || GroupInterceptPendingCount > 0)
        {
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "flex flex-col gap-4");
            builder.AddMarkupContent(124, "<div class=\"text-base\">待处理项</div>");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "flex flex-col w-full gap-3 text-sm");
            // Example: not loading, business pending 0, group pending 5 and group search
            // supported. This subsection then shows only the group row followed by a divider. With
            // group search unsupported, the whole subsection is skipped.
            if (Loading || BusinessFilterPendingCount > 0 || StartParameters.SupportSearchGroup && GroupFilterPendingCount > 0)
            {
                if (Loading || BusinessFilterPendingCount > 0)
                {
                    // While Loading is true the label shows a placeholder in place of the count.
                    // Checking this row sets BusinessFilter.IncludePending, which also makes the
                    // filter card list library pending items.
                    RenderCheckbox(builder, 127, $"筛选：未筛选的客户 ({(Loading ? "正在计算" : BusinessFilterPendingCount.ToString())})",
                        StartParameters.BusinessFilter.IncludePending, x => StartParameters.BusinessFilter.IncludePending = x,
                        valueExpression: () => StartParameters.BusinessFilter.IncludePending);
                }
                if (StartParameters.SupportSearchGroup)
                {
                    if (Loading || GroupFilterPendingCount > 0)
                    {
                        RenderCheckbox(builder, 128, $"筛选：未筛选的小组 ({(Loading ? "正在计算" : GroupFilterPendingCount.ToString())})",
                            StartParameters.GroupFilter.IncludePending, x => StartParameters.GroupFilter.IncludePending = x,
                            valueExpression: () => StartParameters.GroupFilter.IncludePending);
                    }
                }
                RenderDivider(builder, 129);
            }

            // Same visibility pattern as the filter subsection, applied to intercept pending
            // counts; toggling these sets IncludePending on the business or group intercept.
            if (Loading || BusinessInterceptPendingCount > 0 || StartParameters.SupportSearchGroup && GroupInterceptPendingCount > 0)
            {
                if (Loading || BusinessInterceptPendingCount > 0)
                {
                    RenderCheckbox(builder, 130, $"截流：未截流过的客户 ({(Loading ? "正在计算" : BusinessInterceptPendingCount.ToString())})",
                        StartParameters.BusinessIntercept.IncludePending, x => StartParameters.BusinessIntercept.IncludePending = x,
                        valueExpression: () => StartParameters.BusinessIntercept.IncludePending);
                }
                if (StartParameters.SupportSearchGroup)
                {
                    if (Loading || GroupInterceptPendingCount > 0)
                    {
                        RenderCheckbox(builder, 131, $"截流：未截流过的小组 ({(Loading ? "正在计算" : GroupInterceptPendingCount.ToString())})",
                            StartParameters.GroupIntercept.IncludePending, x => StartParameters.GroupIntercept.IncludePending = x,
                            valueExpression: () => StartParameters.GroupIntercept.IncludePending);
                    }
                }
                RenderDivider(builder, 132);
            }
            // The touch pending row has no group counterpart; toggling it sets
            // ContactTouch.IncludePending, which gives the touch step a source.
            if (Loading || TouchPendingCount > 0)
            {
                RenderCheckbox(builder, 133, $"触达：未触达过的客户（{(Loading ? "正在计算" : TouchPendingCount.ToString())}）",
                    StartParameters.ContactTouch.IncludePending, x => StartParameters.ContactTouch.IncludePending = x,
                    valueExpression: () => StartParameters.ContactTouch.IncludePending);
                RenderDivider(builder, 134);
            }

            // Import rows check GroupImportCount without checking SupportSearchGroup, so a
            // positive group import count shows its row even when there is no group column.
            if (Loading || BusinessImportCount > 0 || GroupImportCount > 0)
            {
                if (Loading || BusinessImportCount > 0)
                {
                    RenderCheckbox(builder, 135, $"自定任务：导入客户 ({(Loading ? "正在计算" : BusinessImportCount.ToString())})",
                        StartParameters.BusinessFilter.IncludeImport, x => StartParameters.BusinessFilter.IncludeImport = x,
                        valueExpression: () => StartParameters.BusinessFilter.IncludeImport);
                }
                if (Loading || GroupImportCount > 0)
                {
                    RenderCheckbox(builder, 136, $"自定任务：导入小组 ({(Loading ? "正在计算" : GroupImportCount.ToString())})",
                        StartParameters.GroupFilter.IncludeImport, x => StartParameters.GroupFilter.IncludeImport = x,
                        valueExpression: () => StartParameters.GroupFilter.IncludeImport);
                }
                RenderDivider(builder, 137);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        // The repeat-intercept section is rendered on every pass regardless of counts. Checking a
        // row sets AllowRepeatIntercept, which the intercept cards then list as a source.
        builder.OpenElement(138, "div");
        builder.AddAttribute(139, "class", "flex flex-col gap-4");
        builder.AddMarkupContent(140, "<div class=\"text-base\">重复截流（周期性）</div>");
        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "flex flex-col w-full gap-3 text-sm");
        RenderCheckbox(builder, 143, $"截流：可重复截流的客户（{(Loading ? "正在计算" : BusinessInterceptRepeatCount.ToString())}）",
            StartParameters.BusinessIntercept.AllowRepeatIntercept, x => StartParameters.BusinessIntercept.AllowRepeatIntercept = x,
            valueExpression: () => StartParameters.BusinessIntercept.AllowRepeatIntercept);
        // The group row here depends on the flow's platform support flag rather than on
        // StartParameters.SupportSearchGroup, which gates the group column.
        if (Flow.PlatformSupports.SupportGroup)
        {
            RenderCheckbox(builder, 144, $"截流：可重复截流的小组（{(Loading ? "正在计算" : GroupInterceptRepeatCount.ToString())}）",
                StartParameters.GroupIntercept.AllowRepeatIntercept, x => StartParameters.GroupIntercept.AllowRepeatIntercept = x,
                valueExpression: () => StartParameters.GroupIntercept.AllowRepeatIntercept);
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(145, "div");
        builder.AddAttribute(146, "class", "flex flex-col gap-4");
        builder.AddMarkupContent(147, "<div class=\"text-base\">快速设置</div>");
        builder.OpenElement(148, "div");
        builder.AddAttribute(149, "class", "flex items-center w-full gap-x-3 gap-y-2 flex-wrap");
        builder.OpenComponent<FluentButton>(150);
        builder.AddComponentParameter(151, "Class", "text-[13px]");
        // Select-all delegates to StartParameters.SetAllOptions. Because the callback is bound to
        // this component, the dialog re-renders afterward and shows the new flags.
        builder.AddComponentParameter(152, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartParameters.SetAllOptions()));
        builder.AddAttribute(153, "ChildContent", (RenderFragment)(content => content.AddContent(0, "全选")));
        builder.CloseComponent();
        builder.OpenComponent<FluentButton>(154);
        builder.AddComponentParameter(155, "Class", "text-[13px]");
        // Clear-all passes false for all eight arguments of SetOptions; the re-render then
        // recomputes every card and arrow from the cleared state.
        builder.AddComponentParameter(156, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartParameters.SetOptions(false, false, false, false, false, false, false, false)));
        builder.AddAttribute(157, "ChildContent", (RenderFragment)(content => content.AddContent(0, "全部取消")));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Takes up the remaining height of the side panel so the action buttons sit at its bottom.
        builder.OpenComponent<FluentSpacer>(158);
        builder.CloseComponent();

        builder.OpenElement(159, "div");
        builder.AddAttribute(160, "class", "flex items-center justify-end w-full gap-3");
        builder.OpenComponent<FluentButton>(161);
        builder.AddComponentParameter(162, "Appearance", (ButtonAppearance?)ButtonAppearance.Primary);
        // Starts the run, or confirms in edit mode, through Confirm. The button shows its busy
        // state from _starting.
        builder.AddComponentParameter(163, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddComponentParameter(164, "Class", "w-25");
        builder.AddComponentParameter(165, "Loading", _starting);
        builder.AddAttribute(166, "ChildContent", (RenderFragment)(content => content.AddContent(0, Content.IsEditMode ? "确定" : "开始运行")));
        builder.CloseComponent();
        builder.OpenComponent<FluentButton>(167);
        builder.AddComponentParameter(168, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
        builder.AddComponentParameter(169, "Class", "w-25");
        // Cancels through the cascaded dialog instance without touching StartParameters; any
        // changes already made by toggles remain on that object.
        builder.AddComponentParameter(170, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        builder.AddAttribute(171, "ChildContent", (RenderFragment)(content => content.AddContent(0, (string)Localizer["action.cancel"])));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Emits one FluentCheckbox whose value is the passed current state and whose change is routed
    /// to valueChanged through an EventCallback bound to this component, so each toggle re-renders
    /// the dialog. When disabled or valueExpression is null, that parameter is not set at all, so
    /// the checkbox keeps its own default.
    /// </summary>
    private void RenderCheckbox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> valueChanged,
        bool? disabled = null, Expression<Func<bool>>? valueExpression = null)
    {
        // The region scopes the inner sequence numbers 0 to 5 under the caller's number, so every
        // call can reuse them.
        builder.OpenRegion(sequence);
        builder.OpenComponent<FluentCheckbox>(0);
        builder.AddComponentParameter(1, "Label", label);
        // Passing false emits Disabled explicitly, while passing null omits it; both leave the
        // checkbox enabled.
        if (disabled.HasValue)
        {
            builder.AddComponentParameter(2, "Disabled", disabled);
        }
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
        if (valueExpression != null)
        {
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a checked-item row, a checkmark icon followed by text, used to list the active
    /// sources inside a step card.
    /// </summary>
    private static void RenderCheckedItem(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-2");
        builder.OpenComponent<FluentIcon<CheckmarkIcon>>(2);
        builder.AddComponentParameter(3, "Value", new CheckmarkIcon());
        builder.CloseComponent();
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a muted hint line, used in a step card when it has no active sources to list.
    /// </summary>
    private static void RenderMutedText(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-2 text-muted");
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the help icon in a step card's header, with the given text as its child content.
    /// </summary>
    private static void RenderTooltipIcon(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TooltipIcon>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits an ArrowLine connector between step cards. Style and the Vertical, ArrowStart and
    /// ArrowEnd flags are added only when set, so ArrowLine's own defaults apply otherwise. Active
    /// is passed on every call and carries the lit state.
    /// </summary>
    private static void RenderArrowLine(RenderTreeBuilder builder, int sequence, string cssClass, bool active,
        bool vertical = false, bool arrowStart = false, bool arrowEnd = false, string? style = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ArrowLine>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        if (style != null)
        {
            builder.AddComponentParameter(2, "Style", style);
        }
        if (vertical)
        {
            builder.AddComponentParameter(3, "Vertical", true);
        }
        if (arrowStart)
        {
            builder.AddComponentParameter(4, "ArrowStart", true);
        }
        if (arrowEnd)
        {
            builder.AddComponentParameter(5, "ArrowEnd", true);
        }
        builder.AddComponentParameter(6, "Active", active);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// No region is opened because this writes a single component frame at the caller's sequence
    /// number.
    /// </summary>
    private static void RenderDivider(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenComponent<FluentDivider>(sequence);
        builder.CloseComponent();
    }
}
