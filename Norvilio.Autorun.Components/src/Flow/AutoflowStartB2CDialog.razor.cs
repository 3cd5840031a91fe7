/*
 * Renders the start-settings dialog for an automated flow as a hand-built Blazor render tree. The
 * left part is a CSS grid of stage cards: collect, filter and harvest peers, filter and reach
 * customers, and an optional group column, joined by arrow lines. The right part is a side panel
 * with pending-item, repeat-harvest and quick-set options and the confirm and cancel buttons.
 * Every checkbox writes straight into the shared StartParameters object through an EventCallback
 * bound to this component, so each toggle re-renders the body and recomputes which cards are
 * outlined and which arrows are lit. StartParameters, Flow and Content are read without null
 * checks, so they must be assigned before the first render.
 */
using System;
using System.Linq.Expressions;
using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Platform;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using CheckmarkIcon = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16.Checkmark;

namespace Norvilio.Autorun.Components.Flow;

public partial class AutoflowStartB2CDialog : ComponentBase {
    /// <summary>
    /// Passed to the confirm button's Loading parameter, so the button shows a busy state while
    /// this is true.
    /// </summary>
    private bool _starting;
    /// <summary>
    /// Dialog input. Only IsEditMode is read here, and it picks the confirm button's label.
    /// </summary>
    [Parameter] public AutoflowStartDialogOptions Content { get; set; }
    /// <summary>
    /// Cascaded from the hosting dialog; the cancel button calls CancelAsync on it to close the
    /// dialog.
    /// </summary>
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; }
    /// <summary>
    /// Used only for the cancel button's label, through the key action.cancel.
    /// </summary>
    [Inject] private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// The single option object that every card and checkbox reads and mutates. Its Is…Active flags
    /// drive card outlines, arrows and the disabled state of the next-step boxes. Its Support…
    /// flags decide whether a checkbox is emitted at all.
    /// </summary>
    private AutoflowStartParameters StartParameters;
    /// <summary>
    /// Only PlatformSupports.SupportGroup is read, to decide whether the repeat-harvest-groups
    /// checkbox appears.
    /// </summary>
    private Autoflow Flow;

    /// <summary>
    /// Starts true, so the first render shows every side-panel row with a placeholder label in
    /// place of a number. Once it is false, a row appears only when its count is above zero.
    /// </summary>
    private bool Loading = true;
    /// <summary>
    /// Pending and import counts per stage. Each count only decides whether its side-panel checkbox
    /// is shown and what number its label carries. None of them changes the checkbox value.
    /// </summary>
    private int BusinessFilterPendingCount;
    private int BusinessInterceptPendingCount;
    private int BusinessImportCount;
    private int ConsumerFilterPendingCount;
    private int ConsumerImportCount;

    /// <summary>
    /// ContactTouchPendingCount feeds the single reach row. The group counts feed rows that are
    /// emitted only when SupportSearchGroup is true.
    /// </summary>
    private int ContactTouchPendingCount;
    private int GroupFilterPendingCount;
    private int GroupInterceptPendingCount;
    private int GroupImportCount;

    /// <summary>
    /// Every card keeps the same 1px gray border, and an active card adds a 2px accent outline. The
    /// -2px outline offset draws the outline inside the card edge, and outlines take no layout
    /// space, so switching a card's state never shifts the grid.
    /// </summary>
    private string GetNodeBorderColorClass(bool active)
    {
        return active ? "border-1 border-gray-200 outline-2 outline-accent outline-offset-[-2px]" : "border-1 border-gray-200";
    }

    /// <summary>
    /// Raw HTML for the thin rule between card sections. It is inserted with AddMarkupContent, so
    /// it is emitted as one markup frame.
    /// </summary>
    private const string Separator = "<div class=\"border-t-1 border-gray-200\"></div>";
    private const string NodeItemsClass = "flex item-center flex-wrap gap-2 text-sm";

    /// <summary>
    /// The whole body is passed to FluentDialogBody as its ChildContent RenderFragment, so
    /// RenderBody runs every time the dialog body renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers in this method are fixed literals, one per call site, and that includes
    /// branches that may be skipped. Blazor's diff matches frames by these numbers, so each call
    /// site needs its own number. Each helper call uses only one number because the helper opens a
    /// region that scopes its own inner numbering from 0.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex w-full h-full");
        // Caps the body at the viewport height minus 120px. The inner grid then scrolls when the
        // cards are taller than that.
        builder.AddAttribute(2, "style", "max-height:calc(100vh - 120px)");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid w-full scroll-container pr-5");
        // With group support the grid has five tracks: the harvest column (160px), an arrow gap
        // (32px), the main column, another arrow gap and the group column (240px). Without group
        // support only the first three tracks exist, and the group cards are not rendered.
        builder.AddAttribute(5, "style", "grid-template-columns: " + (StartParameters.SupportSearchGroup ? "160px 32px 1fr 32px 240px" : "160px 32px 1fr") + "; grid-auto-rows: auto;");

        // 1. Collect peers
        builder.OpenElement(6, "div");
        // Spans columns 1–3, so this card sits above both the harvest card in column 1 and the
        // filter card in column 3. Its outline follows IsContactSearchActive.
        builder.AddAttribute(7, "class", "col-start-1 row-start-1 col-span-3 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(StartParameters.IsContactSearchActive));
        builder.AddMarkupContent(8, "<div class=\"text-sm font-semibold\">1. 采集同行</div>" + Separator);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "flex gap-3 flex-wrap");
        // Each search-type checkbox reads whether one ContactSearchType is set, and its callback
        // sets or clears just that type, so several types can be on together. These boxes are
        // never disabled, and each Support… flag decides whether one is shown.
        if (StartParameters.SupportSearchUser)
            RenderCheckbox(builder, 11, "搜索用户", StartParameters.ContactSearch.HasSearchType(ContactSearchType.User), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.User, x));
        if (StartParameters.SupportSearchPage)
            RenderCheckbox(builder, 12, "搜索公共主页", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Page), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Page, x));
        if (StartParameters.SupportSearchPost)
            RenderCheckbox(builder, 13, "搜索帖子", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Post), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Post, x));
        if (StartParameters.SupportSearchTag)
            RenderCheckbox(builder, 14, "搜索标签", StartParameters.ContactSearch.HasSearchType(ContactSearchType.Tag), x => StartParameters.ContactSearch.SetSearchType(ContactSearchType.Tag, x));
        builder.CloseElement();
        builder.AddMarkupContent(15, Separator);
        // The hand-off box is disabled while the collect card is inactive. The getter passed last
        // becomes the checkbox's ValueExpression.
        RenderCheckbox(builder, 16, "下一步：筛选", StartParameters.ContactSearch.AfterDoFilter,
            value => StartParameters.ContactSearch.AfterDoFilter = value,
            !StartParameters.IsContactSearchActive,
            () => StartParameters.ContactSearch.AfterDoFilter);
        builder.CloseElement();

        // 2. Filter peers
        bool businessFilterActive = StartParameters.IsBusinessFilterActive;
        // A hand-off counts only when the upstream card is also active. If AfterDoFilter is still
        // true but IsContactSearchActive is false, fromContactSearch is false: the arrow stays dim
        // and the search is not listed as a filter source.
        bool fromContactSearch = StartParameters.ContactSearch.AfterDoFilter && StartParameters.IsContactSearchActive;
        // Vertical arrow in row 2 of the main column, between the collect card and the filter
        // card.
        RenderArrow(builder, 17, "col-start-3 row-start-2 h-8", fromContactSearch, vertical: true, arrowEnd: true);

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-start-3 row-start-3 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(StartParameters.IsBusinessFilterActive));
        RenderNodeTitle(builder, 20, "2. 筛选同行（AI识别）", "AI 将根据用户的昵称、签名、以及近期发帖内容等信息识别是否吻合你的业务描述");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", NodeItemsClass);
        // When the card is active, it lists each source feeding it with a check mark. Otherwise a
        // single muted line takes the place of the list. The sources are the search hand-off and
        // the IncludePending and IncludeImport flags, which are set from the side panel.
        if (businessFilterActive)
        {
            if (fromContactSearch)
                RenderCheckedItem(builder, 23, "本次搜索的");
            if (StartParameters.BusinessFilter.IncludePending)
                RenderCheckedItem(builder, 24, "库中未筛选的");
            if (StartParameters.BusinessFilter.IncludeImport)
                RenderCheckedItem(builder, 25, "自定任务");
        }
        else
        {
            builder.AddMarkupContent(26, "<div class=\"flex items-center gap-2 text-muted\">当前未选择筛选来源</div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(27, Separator);
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "flex flex-row gap-3 flex-wrap");
        // Disabled while the filter card is inactive, so a harvest hand-off can only be switched
        // on from an active filter.
        RenderCheckbox(builder, 30, "下一步：截流", StartParameters.BusinessFilter.AfterDoIntercept,
            value => StartParameters.BusinessFilter.AfterDoIntercept = value,
            !StartParameters.IsBusinessFilterActive,
            () => StartParameters.BusinessFilter.AfterDoIntercept);
        builder.CloseElement();
        builder.CloseElement();
        // Empty spacer that holds row 4 of column 3 open. This lets the customer-filter card land
        // in row 5, level with the bottom of the harvest card, which spans rows 3–5.
        builder.AddMarkupContent(31, "<div class=\"col-start-3 row-start-4 h-8\"></div>");

        // 4. Filter customers
        bool consumerFilterActive = StartParameters.IsConsumerFilterActive;
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "col-start-3 row-start-5 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(consumerFilterActive));
        builder.AddMarkupContent(34, "<div class=\"text-sm font-semibold\">4. 筛选客户</div>");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", NodeItemsClass);
        if (consumerFilterActive)
        {
            // Customer-filter sources come from two hand-offs, peer harvest and group-member
            // harvest. Each counts only when its own card is active. The pending and import flags
            // from the side panel are the other two sources.
            if (StartParameters.BusinessIntercept.AfterDoFilter && StartParameters.IsBusinessInterceptActive)
                RenderCheckedItem(builder, 37, "本次截流的客户");
            if (StartParameters.GroupIntercept.AfterDoFilter && StartParameters.IsGroupInterceptActive)
                RenderCheckedItem(builder, 38, "本次截流的小组成员");
            if (StartParameters.ConsumerFilter.IncludePending)
                RenderCheckedItem(builder, 39, "库中未筛选的");
            if (StartParameters.ConsumerFilter.IncludeImport)
                RenderCheckedItem(builder, 40, "自定任务");
        }
        else
        {
            builder.AddMarkupContent(41, "<div class=\"flex items-center gap-2 text-muted\">未选择筛选来源</div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(42, Separator);
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "flex flex-row gap-3 flex-wrap");
        // Disabled while the customer-filter card is inactive.
        RenderCheckbox(builder, 45, "下一步：触达", StartParameters.ConsumerFilter.AfterDoTouch,
            value => StartParameters.ConsumerFilter.AfterDoTouch = value,
            !StartParameters.IsConsumerFilterActive,
            () => StartParameters.ConsumerFilter.AfterDoTouch);
        builder.CloseElement();
        builder.CloseElement();

        // 5. Reach customers
        bool contactTouchActive = StartParameters.IsContactTouchActive;
        // The hand-off into reach counts only with an active customer-filter card; it drives both
        // the arrow and the listed source.
        bool fromConsumerFilter = StartParameters.ConsumerFilter.AfterDoTouch && StartParameters.IsConsumerFilterActive;
        // Gives the card three states. Active lists its sources; inactive with a source shows the
        // no-method message; inactive with no source shows the no-source message. Example:
        // AfterDoTouch true with IsConsumerFilterActive false, and both ContactTouch flags false,
        // gives touchHasSource false, so the no-source message shows.
        bool touchHasSource = fromConsumerFilter || StartParameters.ContactTouch.IncludePending || StartParameters.ContactTouch.IncludeImport;
        // Vertical arrow in row 6 between the customer-filter card and the reach card.
        RenderArrow(builder, 46, "col-start-3 row-start-6 h-8", fromConsumerFilter, vertical: true, arrowEnd: true);

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "col-start-3 row-start-7 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(contactTouchActive));
        builder.AddMarkupContent(49, "<div class=\"text-sm font-semibold\">5. 触达客户</div>");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", NodeItemsClass);
        if (contactTouchActive)
        {
            if (fromConsumerFilter)
                RenderCheckedItem(builder, 52, "本次筛选的");
            if (StartParameters.ContactTouch.IncludePending)
                RenderCheckedItem(builder, 53, "库中未触达的");
        }
        else if (touchHasSource)
        {
            builder.AddMarkupContent(54, "<div class=\"flex items-center gap-2 text-muted\">未选择触达方式</div>");
        }
        else
        {
            builder.AddMarkupContent(55, "<div class=\"flex items-center gap-2 text-muted\">未选择触达来源</div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(56, Separator);
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "flex gap-2 flex-wrap");
        // Touch-type boxes stay disabled while touchHasSource is false, so a method can only be
        // ticked after some source exists. Each box toggles one TouchType on its own.
        if (StartParameters.SupportTouchDirectMessage)
            RenderCheckbox(builder, 59, "私信", StartParameters.ContactTouch.HasType(TouchType.DirectMessage), x => StartParameters.ContactTouch.SetType(TouchType.DirectMessage, x), !touchHasSource);
        if (StartParameters.SupportTouchPostComment)
            RenderCheckbox(builder, 60, "评论", StartParameters.ContactTouch.HasType(TouchType.PostComment), x => StartParameters.ContactTouch.SetType(TouchType.PostComment, x), !touchHasSource);
        if (StartParameters.SupportTouchFollow)
            RenderCheckbox(builder, 61, "关注", StartParameters.ContactTouch.HasType(TouchType.Follow), x => StartParameters.ContactTouch.SetType(TouchType.Follow, x), !touchHasSource);
        if (StartParameters.SupportTouchPostLike)
            RenderCheckbox(builder, 62, "点赞", StartParameters.ContactTouch.HasType(TouchType.PostLike), x => StartParameters.ContactTouch.SetType(TouchType.PostLike, x), !touchHasSource);
        builder.CloseElement();
        builder.CloseElement();

        // 3. Harvest peers' audiences
        bool businessInterceptActive = StartParameters.IsBusinessInterceptActive;
        // A harvest source is the filter hand-off (only with an active filter card),
        // IncludePending, or AllowRepeatIntercept. The last comes from the repeat-harvest section
        // of the side panel and is listed as a source of its own.
        bool interceptHasSource = (StartParameters.BusinessFilter.AfterDoIntercept && StartParameters.IsBusinessFilterActive) || StartParameters.BusinessIntercept.IncludePending || StartParameters.BusinessIntercept.AllowRepeatIntercept;
        builder.OpenElement(63, "div");
        // Column 1 across rows 3–5, so the card runs from the filter card's row down to the
        // customer-filter row, and both arrows in column 2 meet it.
        builder.AddAttribute(64, "class", "col-start-1 row-start-3 row-span-3 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(businessInterceptActive));
        builder.AddMarkupContent(65, "<div class=\"text-sm font-semibold\">3. 截流同行</div>");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", NodeItemsClass);
        // Mirrors the reach card: active lists its sources, inactive with a source asks for a
        // harvest method, and inactive with no source asks for a source.
        if (businessInterceptActive)
        {
            if (StartParameters.BusinessFilter.AfterDoIntercept && StartParameters.IsBusinessFilterActive)
                RenderCheckedItem(builder, 68, "本次筛选的");
            if (StartParameters.BusinessIntercept.IncludePending)
                RenderCheckedItem(builder, 69, "库中未截流的");
            if (StartParameters.BusinessIntercept.AllowRepeatIntercept)
                RenderCheckedItem(builder, 70, "截流历史同行");
        }
        else if (interceptHasSource)
        {
            builder.AddMarkupContent(71, "<div class=\"flex items-center gap-2 text-muted\">当前未选择截流方式</div>");
        }
        else
        {
            builder.AddMarkupContent(72, "<div class=\"flex items-center gap-2 text-muted\">当前未选择截流来源</div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(73, Separator);
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "flex flex-col gap-3 flex-wrap");
        // Harvest-type boxes stay disabled until interceptHasSource is true. Each one toggles one
        // ContactInterceptType, and each Support… flag decides whether it is shown.
        if (StartParameters.SupportInterceptFollower)
            RenderCheckbox(builder, 76, "采集粉丝", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Follower), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Follower, x), !interceptHasSource);
        if (StartParameters.SupportInterceptFollowing)
            RenderCheckbox(builder, 77, "采集关注", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Following), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Following, x), !interceptHasSource);
        if (StartParameters.SupportInterceptFriend)
            RenderCheckbox(builder, 78, "采集好友", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.Friend), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.Friend, x), !interceptHasSource);
        if (StartParameters.SupportInterceptSuggestedUser)
            RenderCheckbox(builder, 79, "采集推荐", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.SuggestedUser), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.SuggestedUser, x), !interceptHasSource);
        if (StartParameters.SupportInterceptPostLiker)
            RenderCheckbox(builder, 80, "采集点赞", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.PostLiker), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.PostLiker, x), !interceptHasSource);
        if (StartParameters.SupportInterceptPostComment)
            RenderCheckbox(builder, 81, "采集评论", StartParameters.BusinessIntercept.HasInterceptType(ContactInterceptType.PostComment), x => StartParameters.BusinessIntercept.SetInterceptType(ContactInterceptType.PostComment, x), !interceptHasSource);
        builder.CloseElement();
        builder.AddMarkupContent(82, Separator);
        // Disabled while the harvest card is inactive. Its value lights the lower arrow and adds a
        // customer-filter source.
        RenderCheckbox(builder, 83, "下一步：筛选", StartParameters.BusinessIntercept.AfterDoFilter,
            value => StartParameters.BusinessIntercept.AfterDoFilter = value,
            !businessInterceptActive,
            () => StartParameters.BusinessIntercept.AfterDoFilter);
        builder.CloseElement();

        // Arrow in the column-2 gap, level with the filter card, lit when the filter hands off to
        // harvest. It sets ArrowStart, where the lower arrow sets ArrowEnd.
        RenderArrow(builder, 84, "col-start-2 row-start-3 w-8", StartParameters.BusinessFilter.AfterDoIntercept && StartParameters.IsBusinessFilterActive, arrowStart: true);
        // Lower arrow in row 5, between the harvest card and the customer-filter card. The
        // non-short-circuit & on two bools gives the same value as &&.
        RenderArrow(builder, 85, "col-start-2 row-start-5 w-8", StartParameters.BusinessIntercept.AfterDoFilter & businessInterceptActive, arrowEnd: true);

        // The whole group column exists only with SupportSearchGroup. Without it, nothing is
        // placed in columns 4–5, which the grid template also omits.
        if (StartParameters.SupportSearchGroup)
        {
            bool groupFilterActive = StartParameters.IsGroupFilterActive;
            // Same hand-off rule as for peers: AfterDoFilter counts only while the group search
            // card is active.
            bool fromGroupSearch = StartParameters.GroupSearch.AfterDoFilter && StartParameters.IsGroupSearchActive;
            bool groupInterceptActive = StartParameters.IsGroupInterceptActive;
            bool fromGroupFilter = StartParameters.GroupFilter.AfterDoIntercept & groupFilterActive;

            // 1. Collect groups
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "col-start-5 row-start-1 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(StartParameters.IsGroupSearchActive));
            builder.AddMarkupContent(88, "<div class=\"text-sm font-semibold\">1. 采集小组</div>" + Separator);
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "flex flex-row gap-3 flex-wrap");
            // Offers a single search type, keyword, with no Support… check. Its callback sets or
            // clears that GroupSearchType.
            RenderCheckbox(builder, 91, "搜索小组", StartParameters.GroupSearch.HasSearchType(GroupSearchType.Keyword), x => StartParameters.GroupSearch.SetSearchType(GroupSearchType.Keyword, x));
            builder.CloseElement();
            builder.AddMarkupContent(92, Separator);
            // Disabled while the group search card is inactive.
            RenderCheckbox(builder, 93, "下一步：筛选", StartParameters.GroupSearch.AfterDoFilter,
                value => StartParameters.GroupSearch.AfterDoFilter = value,
                !StartParameters.IsGroupSearchActive,
                () => StartParameters.GroupSearch.AfterDoFilter);
            builder.CloseElement();

            // Vertical arrow in row 2 of the group column, lit by fromGroupSearch.
            RenderArrow(builder, 94, "col-start-5 row-start-2 h-8", fromGroupSearch, vertical: true, arrowEnd: true);

            // 2. Filter groups
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "col-start-5 row-start-3 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(groupFilterActive));
            RenderNodeTitle(builder, 97, "2. 筛选小组（AI识别）", "AI 将根据小组的名称、简介、以及近期发帖内容等信息识别是否吻合你的业务描述");
            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", NodeItemsClass);
            // Same pattern as the peer filter card: sources when active, one muted line otherwise.
            if (groupFilterActive)
            {
                if (fromGroupSearch)
                    RenderCheckedItem(builder, 100, "本次搜索的");
                if (StartParameters.GroupFilter.IncludePending)
                    RenderCheckedItem(builder, 101, "库中未筛选的");
                if (StartParameters.GroupFilter.IncludeImport)
                    RenderCheckedItem(builder, 102, "自定任务");
            }
            else
            {
                builder.AddMarkupContent(103, "<div class=\"flex items-center gap-2 text-muted\">当前未选择筛选范围</div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(104, Separator);
            // Disabled while the group filter card is inactive. Its value, combined with
            // groupFilterActive, lights the arrow below and lists this filter as a member-harvest
            // source.
            RenderCheckbox(builder, 105, "下一步：截流", StartParameters.GroupFilter.AfterDoIntercept,
                value => StartParameters.GroupFilter.AfterDoIntercept = value,
                !groupFilterActive,
                () => StartParameters.GroupFilter.AfterDoIntercept);
            builder.CloseElement();

            // Arrow in row 4 of the group column, lit by fromGroupFilter. Only Vertical is set, so
            // no arrowhead flag is passed.
            RenderArrow(builder, 106, "col-start-5 row-start-4 w-8", fromGroupFilter, vertical: true);

            // 3. Collect group members
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "col-start-5 row-start-5 flex flex-col gap-3 p-3 rounded-lg " + GetNodeBorderColorClass(StartParameters.IsGroupInterceptActive));
            builder.AddMarkupContent(109, "<div class=\"text-sm font-semibold\">3. 采集小组成员</div>");
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", NodeItemsClass);
            // Lists the hand-off, IncludePending and AllowRepeatIntercept as sources when the
            // member-harvest card is active.
            if (groupInterceptActive)
            {
                if (fromGroupFilter)
                    RenderCheckedItem(builder, 112, "本次筛选的");
                if (StartParameters.GroupIntercept.IncludePending)
                    RenderCheckedItem(builder, 113, "库中未截流的");
                if (StartParameters.GroupIntercept.AllowRepeatIntercept)
                    RenderCheckedItem(builder, 114, "截流历史小组");
            }
            else
            {
                builder.AddMarkupContent(115, "<div class=\"flex items-center gap-2 text-muted\">未选择采集来源</div>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(116, Separator);
            // Disabled while the member-harvest card is inactive. When it is on and the card is
            // active, customer filtering lists group members as a source.
            RenderCheckbox(builder, 117, "下一步：筛选", StartParameters.GroupIntercept.AfterDoFilter,
                value => StartParameters.GroupIntercept.AfterDoFilter = value,
                !StartParameters.IsGroupInterceptActive,
                () => StartParameters.GroupIntercept.AfterDoFilter);
            builder.CloseElement();

            // Arrow in the column-4 gap, level with the customer-filter card, carrying group
            // members into customer filtering.
            RenderArrow(builder, 118, "col-start-4 row-start-5 w-8", StartParameters.GroupIntercept.AfterDoFilter && StartParameters.IsGroupInterceptActive, arrowStart: true);
        }
        builder.CloseElement();

        // Vertical rule between the scrolling grid and the side panel.
        builder.AddMarkupContent(119, "<div class=\"border-l-1 border-gray-300 h-full\"></div>");

        // Side panel
        builder.OpenElement(120, "div");
        // shrink-0 keeps the side panel at its fixed width when the dialog is narrow, so only the
        // grid gives up space.
        builder.AddAttribute(121, "class", "flex flex-col w-70 gap-8 pl-5 shrink-0");
        // The pending section appears while loading, or when any of the nine counts is positive.
        // Example: Loading false and every count 0 means the heading and all its rows are omitted.
        if (Loading || BusinessFilterPendingCount > 0 || BusinessImportCount > 0 || BusinessInterceptPendingCount > 0 || GroupFilterPendingCount > 0 || GroupImportCount > 0 || GroupInterceptPendingCount > 0 || ConsumerFilterPendingCount > 0 || ConsumerImportCount > 0 || ContactTouchPendingCount > 0)
        {
            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "flex flex-col gap-4");
            builder.AddMarkupContent(124, "<div class=\"text-base\">待处理项</div>");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "flex flex-col w-full gap-3 text-sm");

            // Filter rows: pending peers, pending groups (with group support only) and pending
            // customers. A FluentDivider closes the group.
            if (Loading || BusinessFilterPendingCount > 0 || (StartParameters.SupportSearchGroup && GroupFilterPendingCount > 0) || ConsumerFilterPendingCount > 0)
            {
                // While loading, every row shows with the placeholder. Afterwards a row with a
                // zero count is hidden, but the flag it controls keeps whatever value it already
                // had.
                if (Loading || BusinessFilterPendingCount > 0)
                    RenderCheckbox(builder, 127, "筛选：未筛选的同行 (" + FormatCount(BusinessFilterPendingCount) + ")", StartParameters.BusinessFilter.IncludePending,
                        value => StartParameters.BusinessFilter.IncludePending = value, null,
                        () => StartParameters.BusinessFilter.IncludePending);
                // The group row needs SupportSearchGroup as well as a positive count or loading.
                if (StartParameters.SupportSearchGroup && (Loading || GroupFilterPendingCount > 0))
                    RenderCheckbox(builder, 128, "筛选：未筛选的小组 (" + FormatCount(GroupFilterPendingCount) + ")", StartParameters.GroupFilter.IncludePending,
                        value => StartParameters.GroupFilter.IncludePending = value, null,
                        () => StartParameters.GroupFilter.IncludePending);
                if (Loading || ConsumerFilterPendingCount > 0)
                    RenderCheckbox(builder, 129, "筛选：未筛选的客户 (" + FormatCount(ConsumerFilterPendingCount) + ")", StartParameters.ConsumerFilter.IncludePending,
                        value => StartParameters.ConsumerFilter.IncludePending = value, null,
                        () => StartParameters.ConsumerFilter.IncludePending);
                builder.OpenComponent<FluentDivider>(130);
                builder.CloseComponent();
            }

            // Harvest rows write IncludePending on the harvest objects, and that makes them a
            // harvest source on the cards.
            if (Loading || BusinessInterceptPendingCount > 0 || (StartParameters.SupportSearchGroup && GroupInterceptPendingCount > 0))
            {
                if (Loading || BusinessInterceptPendingCount > 0)
                    RenderCheckbox(builder, 131, "截流：未截流过的同行 (" + FormatCount(BusinessInterceptPendingCount) + ")", StartParameters.BusinessIntercept.IncludePending,
                        value => StartParameters.BusinessIntercept.IncludePending = value, null,
                        () => StartParameters.BusinessIntercept.IncludePending);
                if (StartParameters.SupportSearchGroup && (Loading || GroupInterceptPendingCount > 0))
                    RenderCheckbox(builder, 132, "截流：未截流过的小组 (" + FormatCount(GroupInterceptPendingCount) + ")", StartParameters.GroupIntercept.IncludePending,
                        value => StartParameters.GroupIntercept.IncludePending = value, null,
                        () => StartParameters.GroupIntercept.IncludePending);
                builder.OpenComponent<FluentDivider>(133);
                builder.CloseComponent();
            }

            // A single reach row. Its label uses full-width parentheses, unlike the other rows.
            if (Loading || ContactTouchPendingCount > 0)
            {
                RenderCheckbox(builder, 134, "触达：未触达过的客户（" + FormatCount(ContactTouchPendingCount) + "）", StartParameters.ContactTouch.IncludePending,
                    value => StartParameters.ContactTouch.IncludePending = value, null,
                    () => StartParameters.ContactTouch.IncludePending);
                builder.OpenComponent<FluentDivider>(135);
                builder.CloseComponent();
            }

            // Import rows set IncludeImport on the filter objects, so imports show as a
            // filter-card source rather than a stage of their own.
            if (Loading || BusinessImportCount > 0 || (StartParameters.SupportSearchGroup && GroupImportCount > 0) || ConsumerImportCount > 0)
            {
                if (Loading || BusinessImportCount > 0)
                    RenderCheckbox(builder, 136, "自定任务：导入同行 (" + FormatCount(BusinessImportCount) + ")", StartParameters.BusinessFilter.IncludeImport,
                        value => StartParameters.BusinessFilter.IncludeImport = value, null,
                        () => StartParameters.BusinessFilter.IncludeImport);
                if (StartParameters.SupportSearchGroup && (Loading || GroupImportCount > 0))
                    RenderCheckbox(builder, 137, "自定任务：导入小组 (" + FormatCount(GroupImportCount) + ")", StartParameters.GroupFilter.IncludeImport,
                        value => StartParameters.GroupFilter.IncludeImport = value, null,
                        () => StartParameters.GroupFilter.IncludeImport);
                if (Loading || ConsumerImportCount > 0)
                    RenderCheckbox(builder, 138, "自定任务：导入客户 (" + FormatCount(ConsumerImportCount) + ")", StartParameters.ConsumerFilter.IncludeImport,
                        value => StartParameters.ConsumerFilter.IncludeImport = value, null,
                        () => StartParameters.ConsumerFilter.IncludeImport);
                builder.OpenComponent<FluentDivider>(139);
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // Repeat-harvest options. AllowRepeatIntercept also counts as a harvest source on the
        // harvest cards.
        builder.OpenElement(140, "div");
        builder.AddAttribute(141, "class", "flex flex-col gap-4");
        builder.AddMarkupContent(142, "<div class=\"text-base\">重复截流（周期性）</div>");
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "flex flex-col w-full gap-3 text-sm");
        RenderCheckbox(builder, 145, "重复截流同行", StartParameters.BusinessIntercept.AllowRepeatIntercept,
            value => StartParameters.BusinessIntercept.AllowRepeatIntercept = value, null,
            () => StartParameters.BusinessIntercept.AllowRepeatIntercept);
        // Gated by Flow.PlatformSupports.SupportGroup, not by StartParameters.SupportSearchGroup
        // like the group column.
        if (Flow.PlatformSupports.SupportGroup)
            RenderCheckbox(builder, 146, "重复截流小组", StartParameters.GroupIntercept.AllowRepeatIntercept,
                value => StartParameters.GroupIntercept.AllowRepeatIntercept = value, null,
                () => StartParameters.GroupIntercept.AllowRepeatIntercept);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(147, "div");
        builder.AddAttribute(148, "class", "flex flex-col gap-4");
        builder.AddMarkupContent(149, "<div class=\"text-base\">快速设置</div>");
        builder.OpenElement(150, "div");
        builder.AddAttribute(151, "class", "flex items-center w-full gap-x-3 gap-y-2 flex-wrap");
        // Each quick button mutates StartParameters through an EventCallback bound to this
        // component, so the diagram re-renders with the new options right after the click.
        RenderQuickButton(builder, 152, "全选", () => StartParameters.SetAllOptions());
        // SetOptions is called with eight false arguments.
        RenderQuickButton(builder, 153, "全部取消", () => StartParameters.SetOptions(false, false, false, false, false, false, false, false));
        builder.CloseElement();
        builder.CloseElement();

        // Pushes the button row to the bottom of the side panel's flex column.
        builder.OpenComponent<FluentSpacer>(154);
        builder.CloseComponent();

        builder.OpenElement(155, "div");
        builder.AddAttribute(156, "class", "flex items-center justify-end w-full gap-3");
        builder.OpenComponent<FluentButton>(157);
        builder.AddComponentParameter(158, "Appearance", ButtonAppearance.Primary);
        // Bound to _starting, so the confirm button's busy state follows that field on each
        // render.
        builder.AddComponentParameter(159, "Loading", _starting);
        // Clicking runs Confirm through an EventCallback whose receiver is this component.
        builder.AddComponentParameter(160, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddComponentParameter(161, "Class", "w-25");
        // Content.IsEditMode switches the label between a confirm text and a start-running text.
        builder.AddAttribute(162, "ChildContent", (RenderFragment)(content => content.AddContent(0, Content.IsEditMode ? "确定" : "开始运行")));
        builder.CloseComponent();
        builder.OpenComponent<FluentButton>(163);
        builder.AddComponentParameter(164, "Appearance", ButtonAppearance.Default);
        builder.AddComponentParameter(165, "Class", "w-25");
        // Closes the dialog through the cascaded instance's CancelAsync.
        builder.AddComponentParameter(166, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        builder.AddAttribute(167, "ChildContent", (RenderFragment)(content => content.AddContent(0, Localizer["action.cancel"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Returns the placeholder text while Loading. Otherwise it returns the count as a plain
    /// number: with Loading false and a count of 12, the label ends in (12).
    /// </summary>
    private string FormatCount(int count)
    {
        return Loading ? "正在计算" : count.ToString();
    }

    /// <summary>
    /// Wraps one FluentCheckbox. The value is passed in as computed at render time, and
    /// valueChanged writes the new state back. Disabled and ValueExpression are optional, and the
    /// same wrapper serves every checkbox in the dialog.
    /// </summary>
    private void RenderCheckbox(RenderTreeBuilder builder, int sequence, string label, bool value, Action<bool> valueChanged, bool? disabled = null, Expression<Func<bool>> valueExpression = null)
    {
        // The region gives the inner frames their own sequence space from 0, so the caller spends
        // just one number per checkbox.
        builder.OpenRegion(sequence);
        builder.OpenComponent<FluentCheckbox>(0);
        builder.AddComponentParameter(1, "Label", label);
        // A null disabled omits the parameter, and the checkbox then keeps its own default. A
        // value, even false, is passed explicitly.
        if (disabled.HasValue)
            builder.AddComponentParameter(2, "Disabled", disabled);
        builder.AddComponentParameter(3, "Value", value);
        // Binding the callback to this makes Blazor re-render this component after the handler
        // runs. That re-render is how every Is…Active flag and arrow catches up with a toggle.
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
        // Only added when a getter is given. Without it, the checkbox gets no ValueExpression.
        if (valueExpression != null)
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// One check-marked line in a card's source list. The text goes in as raw markup, so callers
    /// pass fixed labels.
    /// </summary>
    private static void RenderCheckedItem(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-2");
        builder.OpenComponent<FluentIcon<CheckmarkIcon>>(2);
        builder.AddComponentParameter(3, "Value", new CheckmarkIcon());
        builder.CloseComponent();
        builder.AddMarkupContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Card heading with a TooltipIcon beside it. Both the title and the tooltip are inserted as
    /// raw markup, so they must be valid HTML text.
    /// </summary>
    private static void RenderNodeTitle(RenderTreeBuilder builder, int sequence, string title, string tooltip)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center justify-between");
        builder.AddMarkupContent(2, "<div class=\"text-sm font-semibold\">" + title + "</div>");
        builder.OpenComponent<TooltipIcon>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, tooltip)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Adds only the flags that are true, so ArrowLine uses its own defaults for the rest. Active
    /// is always passed, so the arrow updates on every re-render.
    /// </summary>
    private static void RenderArrow(RenderTreeBuilder builder, int sequence, string cssClass, bool active, bool vertical = false, bool arrowStart = false, bool arrowEnd = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ArrowLine>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        if (vertical)
            builder.AddComponentParameter(2, "Vertical", true);
        if (arrowStart)
            builder.AddComponentParameter(3, "ArrowStart", true);
        if (arrowEnd)
            builder.AddComponentParameter(4, "ArrowEnd", true);
        builder.AddComponentParameter(5, "Active", active);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// A quick-setting button. The action is wrapped in an EventCallback bound to this component,
    /// so the dialog re-renders after the click.
    /// </summary>
    private void RenderQuickButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<FluentButton>(0);
        builder.AddComponentParameter(1, "Class", "text-[13px]");
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
