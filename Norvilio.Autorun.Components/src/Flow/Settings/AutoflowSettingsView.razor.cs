/*
 * Builds the settings panel for one Autoflow by hand as a Blazor render tree. The left side is a
 * vertical tab strip, and the right side shows the panel for the selected tab. OnInitialized
 * caches the flow's platform support data and picks the starting tab. BuildRenderTree then reads
 * that cache and SelectTabId on every render to decide which tabs, panels and rows appear. Tab
 * clicks go through OnActiveTabIdChanged, which sets SelectTabId. Each edit control shows a value
 * read from Flow.Options at render time and writes changes back through Flow.UpdateAsync with a
 * lambda that mutates AutoflowOptions. The concurrency panel also shows the pool-wide browser
 * concurrency and opens a dialog to change it.
 */
using Norvilio.AI;
using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Pool;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.JSInterop;
using SourceGeneration.ActionDispatcher;
using System;

namespace Norvilio.Autorun.Components.Flow.Settings;

public partial class AutoflowSettingsView : ComponentBase
{
    /// <summary>
    /// Filled once from Flow in OnInitialized. Supports() and the tab and row conditions in
    /// BuildRenderTree dereference it, so it must be set before the first render.
    /// </summary>
    private MatrixPlatformApiSupports PlatformSupports = null!;
    /// <summary>
    /// Cached copy of the platform's direct-message flag. It decides whether the message
    /// concurrency row appears in the concurrency panel.
    /// </summary>
    private bool SupportApiMessage;

    /// <summary>
    /// Id of the active tab. It feeds FluentTabs' ActiveTabId and also drives the switch that picks
    /// the content panel, so the two always agree. The default matches the keyword tab's id.
    /// </summary>
    string SelectTabId { get; set; } = "tid-keyword";

    /// <summary>
    /// Required. OnInitialized and BuildRenderTree dereference it without a null check.
    /// </summary>
    [Parameter]
    public Autoflow Flow { get; set; } = null!;
    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }

    /// <summary>
    /// Runs once, before the first render. The four-way test is the negation of the condition that
    /// adds the keyword tab in BuildRenderTree. When the platform supports none of the four search
    /// operations, the default keyword tab is not in the strip, so the selection moves to the
    /// hashtag tab.
    /// </summary>
    protected override void OnInitialized()
    {
        PlatformSupports = Flow.PlatformSupports;

        SupportApiMessage = PlatformSupports.SupportApiDirectMessage;

        if (PlatformSupports.GetOperationSupport(MatrixOperationType.SearchPostOperation) == OperationAccessLevel.None &&
            PlatformSupports.GetOperationSupport(MatrixOperationType.SearchUserOperation) == OperationAccessLevel.None &&
            PlatformSupports.GetOperationSupport(MatrixOperationType.SearchPageOperation) == OperationAccessLevel.None &&
            PlatformSupports.GetOperationSupport(MatrixOperationType.SearchGroupOperation) == OperationAccessLevel.None)
        {
            // 默认选中标签
            SelectTabId = "tid-hashtag";
        }

    }

    /// <summary>
    /// Reached through an EventCallback created with this component as receiver, so Blazor
    /// re-renders the component after it runs. The switch in BuildRenderTree then shows the panel
    /// for the new id.
    /// </summary>
    private void OnActiveTabIdChanged(string tabId)
    {
        SelectTabId = tabId;
    }

    /// <summary>
    /// Read only by the concurrency panel, for the pool-wide MaxBrowserAutomationConcurrency it
    /// displays.
    /// </summary>
    [Inject]
    MatrixPoolState PoolState { get; set; } = null!;

    [Inject]
    IJSRuntime JS { get; set; } = null!;

    /// <summary>
    /// Opens the browser management dialog from the concurrency panel's link.
    /// </summary>
    [Inject]
    IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Supplies the localized dialog title in OpenEnv.
    /// </summary>
    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed constants at each call site, so Blazor's diff can match frames
    /// across renders. Conditional blocks skip numbers instead of renumbering what follows. The
    /// local helpers wrap their frames in a region, which restarts numbering at 0 inside it, so
    /// their internal numbers never clash with the outer ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Any access level other than None counts as supported. Every tab and row condition goes
        // through this test.
        bool Supports(MatrixOperationType operation) =>
            PlatformSupports.GetOperationSupport(operation) != OperationAccessLevel.None;

        // Takes the builder of the ChildContent fragment rather than the outer builder, because
        // tab frames must land inside FluentTabs' child content. The region lets every tab reuse
        // sequences 0–2 internally.
        void AddTab(RenderTreeBuilder tabs, int sequence, string id, string header)
        {
            tabs.OpenRegion(sequence);
            tabs.OpenComponent<FluentTab>(0);
            tabs.AddComponentParameter(1, "Id", id);
            tabs.AddComponentParameter(2, "Header", header);
            tabs.CloseComponent();
            tabs.CloseRegion();
        }

        // Renders a titled row with a SetNumberMenu that shows the passed snapshot value. On
        // change it applies update to the options through Flow.UpdateAsync. For example, picking 7
        // on the user row runs update(x, 7), which sets SearchUserIntervalDays to 7. It writes to
        // the outer builder, so it belongs in the main tree only.
        void AddIntervalProperty(int sequence, string title, int value, string unit, Action<AutoflowOptions, int> update)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "property");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex flex-col");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "flex items-center justify-between");
            // The title is inserted as raw markup, so any HTML in it is interpreted. Callers here
            // pass fixed literal text.
            builder.AddMarkupContent(6, $"<div class=\"title\">{title}</div>");
            builder.OpenComponent<SetNumberMenu>(7);
            builder.AddComponentParameter(8, "Value", value);
            builder.AddComponentParameter(9, "Unit", unit);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<int>(this, v => Flow.UpdateAsync(x => update(x, v))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Works like AddIntervalProperty but bounds the menu to 1..max, labels an empty value as
        // 1, and adds a description line under the row. Callers pass a max of 10 for filter and
        // touch limits and 50 for protocol messaging.
        void AddConcurrentProperty(int sequence, string title, int value, int max, Action<AutoflowOptions, int> update, string description)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "property");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex items-center justify-between");
            builder.AddMarkupContent(4, $"<div class=\"title\">{title}</div>");
            builder.OpenComponent<SetNumberMenu>(5);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "Min", (int?)1);
            builder.AddComponentParameter(8, "Max", (int?)max);
            builder.AddComponentParameter(9, "EmptyLabel", "1");
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<int>(this, v => Flow.UpdateAsync(x => update(x, v))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(11, $"<div class=\"desc\">{description}</div>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Sequences 0–13 cover the outer wrappers and the tab strip. The tabs themselves start at
        // 14 inside the child content fragment.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "settings");
        builder.AddAttribute(2, "class", "flex flex-col w-full h-full pt-5 scroll-container");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "w-full px-5");

        builder.OpenElement(5, "div");
        // The strip is absolutely positioned at 140px wide, so it overlaps the content unless the
        // content area leaves room for it.
        builder.AddAttribute(6, "class", "absolute flex flex-col gap-1 border-r-1 border-gray-200");
        builder.AddAttribute(7, "style", "width:140px");
        builder.OpenComponent<FluentTabs>(8);
        builder.AddComponentParameter(9, "Size", (TabsSize?)TabsSize.Large);
        builder.AddComponentParameter(10, "Orientation", (Orientation?)Orientation.Vertical);
        // ActiveTabId plus ActiveTabIdChanged form a manual two-way binding to SelectTabId.
        builder.AddComponentParameter(11, "ActiveTabId", SelectTabId);
        builder.AddComponentParameter(12, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, OnActiveTabIdChanged));
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(tabs =>
        {
            // Shown when at least one of the four search operations is supported. OnInitialized
            // tests the same four operations to choose the starting tab.
            if (Supports(MatrixOperationType.SearchPostOperation) ||
                Supports(MatrixOperationType.SearchUserOperation) ||
                Supports(MatrixOperationType.SearchPageOperation) ||
                Supports(MatrixOperationType.SearchGroupOperation))
            {
                // Tab sequences run 14, 17, 20, 23, 26, 29, 33, 37. Each one only opens a region,
                // so what matters is that they are distinct and increasing, not the size of the
                // gaps.
                AddTab(tabs, 14, "tid-keyword", "关键词管理");
            }
            if (Supports(MatrixOperationType.SearchTagOperation))
            {
                AddTab(tabs, 17, "tid-hashtag", "标签管理");
            }
            // Always present. The header is the display text for the flow's business type followed
            // by the word for "filter", matching the panel heading built in the business case.
            AddTab(tabs, 20, "tid-business", DisplayTextExtensions.ToBusinessContactDisplayText(Flow.BusinessScope.BusinessType) + "筛选");
            // Depends on the platform's group support flag rather than on a MatrixOperationType
            // check.
            if (PlatformSupports.SupportGroup)
            {
                AddTab(tabs, 23, "tid-group", "小组筛选");
            }
            // The customer filter tab exists only in B2C scope, whose flows reach consumers
            // through peers. In B2B the concurrency tab likewise shows no separate consumer limit.
            if (Flow.BusinessScope.BusinessType == BusinessType.B2C)
            {
                AddTab(tabs, 26, "tid-consumer", "客户筛选");
            }
            // These three tabs are always added, even when their panels end up with no rows for
            // the current platform.
            AddTab(tabs, 29, "tid-search", "搜索设置");
            AddTab(tabs, 33, "tid-intercept", "截流设置");
            AddTab(tabs, 37, "tid-concurrent", "并发设置");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Sequences from 41 onward belong to the content area. The calc width and auto left margin
        // push the content area clear of the 140px tab strip.
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "flex flex-col gap-20 pt-2 pb-40 w-full");
        builder.AddAttribute(43, "style", "width:calc(100% - 180px);margin-left:auto");

        // Exactly one case renders per pass. Each case opens and closes its own wrapper, so the
        // three closing calls after the switch stay balanced whichever case runs.
        switch (SelectTabId)
        {
            case "tid-keyword":
                builder.OpenComponent<SearchTermView>(44);
                builder.AddComponentParameter(45, "Flow", Flow);
                builder.AddComponentParameter(46, "TermType", SearchTermType.Keyword);
                builder.CloseComponent();
                break;

            case "tid-hashtag":
                builder.OpenComponent<SearchTermView>(47);
                builder.AddComponentParameter(48, "Flow", Flow);
                builder.AddComponentParameter(49, "TermType", SearchTermType.Hashtag);
                builder.CloseComponent();
                break;

            // The braces scope contactText to this case.
            case "tid-business":
            {
                var contactText = DisplayTextExtensions.ToBusinessContactDisplayText(Flow.BusinessScope.BusinessType);
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "id", "a-business-filter");
                builder.AddAttribute(52, "class", "flex flex-col");
                builder.OpenElement(53, "div");
                builder.OpenElement(54, "h3");
                builder.AddAttribute(55, "class", "text-xl font-semibold");
                // The contact text is added as encoded content, and the fixed suffix is added as
                // markup. Both render side by side in the same h3.
                builder.AddContent(56, contactText);
                builder.AddMarkupContent(57, "筛选");
                builder.CloseElement();
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "mt-2 text-muted");
                builder.AddMarkupContent(61, "流程运行时系统会根据 以下条件 筛选出满足你业务需要的");
                builder.AddContent(62, contactText);
                builder.CloseElement();
                builder.AddMarkupContent(63, "<div class=\"mt-4 border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                builder.OpenComponent<AutoflowFilterInfoView>(65);
                builder.AddComponentParameter(66, "Flow", Flow);
                // The business panel passes BusinessFilterOptions with IsBusiness set to true. The
                // consumer panel passes ConsumerFilterOptions and leaves IsBusiness unset.
                builder.AddComponentParameter(67, "Filter", Flow.Options.BusinessFilterOptions);
                builder.AddComponentParameter(68, "IsBusiness", true);
                builder.CloseComponent();
                builder.AddMarkupContent(69, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                break;
            }

            // Not gated on SupportGroup here. It renders only because the group tab, which is
            // gated, set SelectTabId.
            case "tid-group":
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "id", "a-group-filter");
                builder.AddAttribute(72, "class", "flex flex-col");
                builder.AddMarkupContent(73,
                    "<div><h3 class=\"text-xl font-semibold\">小组筛选</h3>" +
                    "<div class=\"mt-2 text-muted\">小组筛选通过AI和人工审核配合完成，AI将识别B端行业群组，并截流小组成员再次进行同行筛选</div>" +
                    "<div class=\"mt-4 border-t-1 border-gray-200\"></div></div>");
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "body divide-y-1 divide-gray-200");

                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "property");
                builder.OpenElement(78, "div");
                builder.AddAttribute(79, "class", "flex items-center justify-between");
                builder.AddMarkupContent(80, "<div class=\"title\">AI 识别</div>");
                // Edits FilterScoreReviewThreshold as an IntegerRange. As the panel text
                // describes, with a range of 40–80 a group scoring 85 passes automatically, one
                // scoring 30 is marked failed, and one scoring 60 waits for manual review.
                builder.OpenComponent<ReviewThresholdFilterButton>(81);
                builder.AddComponentParameter(82, "Value", Flow.Options.GroupFilterOptions.FilterScoreReviewThreshold);
                builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<IntegerRange>(this,
                    value => Flow.UpdateAsync(x => x.GroupFilterOptions.FilterScoreReviewThreshold = value)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(85,
                    "<div class=\"flex flex-col gap-1 mt-1\"><div class=\"desc leading-6\">AI 对小组进行筛选后，会分别识别 B端小组 和 C端小组 的行业匹配度（0-100），你可设置人工审核匹配度区间，系统将按分值自动判定。</div>" +
                    "<ul class=\"pl-4\" style=\"list-style:disc\"><li class=\"desc leading-6\">匹配度高于区间最大值：自动筛选通过</li>" +
                    "<li class=\"desc leading-6\">匹配度低于区间最小值：自动标记未通过</li>" +
                    "<li class=\"desc leading-6\">匹配度落在区间内：进入待人工审核，需手动确认</li></ul>" +
                    "<div class=\"desc leading-6\">你可在小组列表中查看并处理所有待审核记录。</div></div>");
                builder.CloseElement();

                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "property");
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "flex items-center justify-between");
                builder.AddMarkupContent(91, "<div class=\"title\">成员数量</div>");
                // Edits MemberCount as a RangeCondition. The change is written back through
                // Flow.UpdateAsync like every other row.
                builder.OpenComponent<RangeConditionMenu>(92);
                builder.AddComponentParameter(93, "Value", Flow.Options.GroupFilterOptions.MemberCount);
                builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<RangeCondition>(this,
                    value => Flow.UpdateAsync(x => x.GroupFilterOptions.MemberCount = value)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(95, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                break;

            case "tid-consumer":
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "id", "a-consumer-filter");
                builder.AddAttribute(98, "class", "flex flex-col");
                builder.AddMarkupContent(99,
                    "<div><h3 class=\"text-xl font-semibold\">客户筛选</h3>" +
                    "<div class=\"mt-4 border-t-1 border-gray-200\"></div></div>");
                builder.OpenComponent<AutoflowFilterInfoView>(100);
                builder.AddComponentParameter(101, "Flow", Flow);
                builder.AddComponentParameter(102, "Filter", Flow.Options.ConsumerFilterOptions);
                builder.CloseComponent();
                builder.AddMarkupContent(103, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                break;

            // Adds one repeat-interval row per supported search operation, and any of them may be
            // absent. Their region sequences 110, 121, 132, 143 and 154 are spaced by 11, which
            // matches the helper's internal span of 0–10.
            case "tid-search":
                builder.OpenElement(104, "div");
                builder.AddAttribute(105, "id", "a-collect-options");
                builder.AddAttribute(106, "class", "flex flex-col");
                builder.AddMarkupContent(107,
                    "<div><h3 class=\"text-xl font-semibold\">搜索设置</h3>" +
                    "<div class=\"mt-4 border-t-1 border-gray-200\"></div></div>");
                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", "body divide-y-1 divide-gray-200");
                // The row order here (user, page, group, tag, post) is independent of the tab
                // order. Each row tests its own operation.
                if (Supports(MatrixOperationType.SearchUserOperation))
                {
                    AddIntervalProperty(110, "用户可重复搜索周期", Flow.Options.CollectOptions.SearchUserIntervalDays, "天",
                        (x, v) => x.CollectOptions.SearchUserIntervalDays = v);
                }
                if (Supports(MatrixOperationType.SearchPageOperation))
                {
                    AddIntervalProperty(121, "公共主页可重复搜索周期", Flow.Options.CollectOptions.SearchPageIntervalDays, "天",
                        (x, v) => x.CollectOptions.SearchPageIntervalDays = v);
                }
                if (Supports(MatrixOperationType.SearchGroupOperation))
                {
                    AddIntervalProperty(132, "小组可重复搜索周期", Flow.Options.CollectOptions.SearchGroupIntervalDays, "天",
                        (x, v) => x.CollectOptions.SearchGroupIntervalDays = v);
                }
                if (Supports(MatrixOperationType.SearchTagOperation))
                {
                    AddIntervalProperty(143, "标签可重复搜索周期", Flow.Options.CollectOptions.SearchTagIntervalDays, "天",
                        (x, v) => x.CollectOptions.SearchTagIntervalDays = v);
                }
                if (Supports(MatrixOperationType.SearchPostOperation))
                {
                    AddIntervalProperty(154, "帖子可重复搜索周期", Flow.Options.CollectOptions.SearchPostIntervalDays, "天",
                        (x, v) => x.CollectOptions.SearchPostIntervalDays = v);
                }
                builder.CloseElement();
                builder.AddMarkupContent(165, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                break;

            case "tid-intercept":
                builder.OpenElement(166, "div");
                // This reuses the id used by the search panel. Only one of the two panels renders
                // at a time, because they sit in different switch cases.
                builder.AddAttribute(167, "id", "a-collect-options");
                builder.AddAttribute(168, "class", "flex flex-col");
                builder.AddMarkupContent(169,
                    "<div><h3 class=\"text-xl font-semibold\">截流设置</h3>" +
                    "<div class=\"mt-4 border-t-1 border-gray-200\"></div></div>");
                builder.OpenElement(170, "div");
                builder.AddAttribute(171, "class", "body divide-y-1 divide-gray-200");
                if (Supports(MatrixOperationType.InterceptFollowerOperation))
                {
                    AddIntervalProperty(172, "粉丝可重复截流周期", Flow.Options.CollectOptions.InterceptFollowerIntervalDays, "天",
                        (x, v) => x.CollectOptions.InterceptFollowerIntervalDays = v);
                }
                if (Supports(MatrixOperationType.InterceptFollowingOperation))
                {
                    AddIntervalProperty(183, "关注可重复截流周期", Flow.Options.CollectOptions.InterceptFollowingIntervalDays, "天",
                        (x, v) => x.CollectOptions.InterceptFollowingIntervalDays = v);
                }
                if (Supports(MatrixOperationType.InterceptFriendOperation))
                {
                    AddIntervalProperty(194, "好友可重复截流周期", Flow.Options.CollectOptions.InterceptFriendIntervalDays, "天",
                        (x, v) => x.CollectOptions.InterceptFriendIntervalDays = v);
                }
                // The post row appears if either comment or like interception is supported. It
                // combines two menus in one property block: the repeat interval, and a window
                // limiting interception to posts from the last N days.
                if (Supports(MatrixOperationType.InterceptPostCommentOperation) ||
                    Supports(MatrixOperationType.InterceptPostLikeOperation))
                {
                    builder.OpenElement(205, "div");
                    builder.AddAttribute(206, "class", "property");

                    builder.OpenElement(207, "div");
                    builder.AddAttribute(208, "class", "flex items-center justify-between");
                    builder.AddMarkupContent(209, "<div class=\"title\">帖子可重复截流周期</div>");
                    // These frames are written straight to the outer builder without a region.
                    // Their sequences 205–221 sit between the regions at 194 and 222.
                    builder.OpenComponent<SetNumberMenu>(210);
                    builder.AddComponentParameter(211, "Value", Flow.Options.CollectOptions.InterceptPostIntervalDays);
                    builder.AddComponentParameter(212, "Unit", "天");
                    builder.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<int>(this,
                        value => Flow.UpdateAsync(x => x.CollectOptions.InterceptPostIntervalDays = value)));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(215, "div");
                    builder.AddAttribute(216, "class", "flex items-center justify-between mt-3");
                    builder.AddMarkupContent(217, "<div class=\"title\">帖子截流时间限制</div>");
                    builder.OpenComponent<SetNumberMenu>(218);
                    builder.AddComponentParameter(219, "Value", Flow.Options.CollectOptions.InterceptPostSinceDays);
                    builder.AddComponentParameter(220, "Unit", "天内");
                    builder.AddComponentParameter(221, "ValueChanged", EventCallback.Factory.Create<int>(this,
                        value => Flow.UpdateAsync(x => x.CollectOptions.InterceptPostSinceDays = value)));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                if (Supports(MatrixOperationType.InterceptGroupMemberOperation))
                {
                    // Region 222 follows the inline post block, so this row keeps a distinct,
                    // increasing sequence whether or not the post block rendered.
                    AddIntervalProperty(222, "小组成员可重复截流周期", Flow.Options.CollectOptions.InterceptGroupMemberIntervalDays, "天",
                        (x, v) => x.CollectOptions.InterceptGroupMemberIntervalDays = v);
                }
                builder.CloseElement();
                builder.AddMarkupContent(233, "<div class=\"border-t-1 border-gray-200\"></div>");
                builder.CloseElement();
                break;

            case "tid-concurrent":
                builder.OpenElement(234, "div");
                builder.AddAttribute(235, "id", "a-concurrent");
                builder.AddAttribute(236, "class", "flex flex-col");

                builder.OpenElement(237, "div");
                builder.AddMarkupContent(238,
                    "<h3 class=\"text-xl font-semibold\">线程设置</h3>" +
                    "<div class=\"mt-2 text-muted\">所有搜索、截流采集逻辑均为单线程执行，单次采集可批量拉取多条数据</div>" +
                    "<div class=\"mt-1 text-muted\">完整流程的运行效率瓶颈集中在筛选与触达环节：上游采集数据流量大，但下游筛选、触达处理速度偏慢</div>" +
                    "<div class=\"mt-1 text-muted\">请勿设置过高线程数，线程数过大易造成系统卡顿、网络拥堵、任务报错，还会大幅提升账号触发平台风控的风险</div>" +
                    "<div class=\"mt-3 text-error\">系统最大线程数受到全局矩阵并发数影响（全局同一时刻最多能打开多少浏览器窗口执行自动化）</div>");
                builder.OpenElement(243, "div");
                builder.AddAttribute(244, "class", "mt-1 text-error");
                builder.AddMarkupContent(245, "当前矩阵并发数 ");
                builder.OpenElement(246, "span");
                builder.AddAttribute(247, "class", "font-semibold");
                // Shows the pool-wide browser automation limit that, per the panel text, caps the
                // thread counts set below.
                builder.AddContent(248, PoolState.ConcurrencyOptions.MaxBrowserAutomationConcurrency);
                builder.CloseElement();
                builder.AddMarkupContent(249, " ");
                builder.OpenElement(250, "a");
                builder.AddAttribute(251, "class", "ml-2 text-accent underline underline-offset-3");
                // Clicking opens BrowserManageDialog. OpenEnv is passed as the options callback
                // that sets its title, modality and width.
                builder.AddAttribute(252, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogService.ShowDialogAsync<MatrixFramework.Components.Browser.BrowserManageDialog>(OpenEnv)));
                builder.AddMarkupContent(253, "修改矩阵并发设置");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(254, "<div class=\"mt-4 border-t-1 border-gray-200\"></div>");
                builder.CloseElement();

                builder.OpenElement(256, "div");
                builder.AddAttribute(257, "class", "body divide-y-1 divide-gray-200");
                // In B2B only one filter setting is shown, labelled as customer filtering but
                // stored in MaxBusinessFilterConcurrent. MaxConsumerFilterConcurrent is not
                // editable in that scope. In every other scope, business filtering and consumer
                // filtering each get their own limit.
                if (Flow.BusinessScope.BusinessType == BusinessType.B2B)
                {
                    // The B2B row starts at sequence 258, and the other scopes start at 271 and
                    // 285. Blazor therefore treats the B2B row and the non-B2B rows as different
                    // frames when the scope differs.
                    AddConcurrentProperty(258, "客户筛选 : 最大线程数", Flow.Options.ConcurrentOptions.MaxBusinessFilterConcurrent, 10,
                        (x, v) => x.ConcurrentOptions.MaxBusinessFilterConcurrent = v,
                        "最多允许多少账号同时进行客户筛选，对于全流程运行，建议保持 1 的线程数");
                }
                else
                {
                    AddConcurrentProperty(271, "同行筛选 : 最大线程数", Flow.Options.ConcurrentOptions.MaxBusinessFilterConcurrent, 10,
                        (x, v) => x.ConcurrentOptions.MaxBusinessFilterConcurrent = v,
                        "最多允许多少账号同时进行同行筛选，对于全流程运行，建议保持 1 的线程数");
                    AddConcurrentProperty(285, "客户筛选 : 最大线程数", Flow.Options.ConcurrentOptions.MaxConsumerFilterConcurrent, 10,
                        (x, v) => x.ConcurrentOptions.MaxConsumerFilterConcurrent = v,
                        "最多允许多少账号同时进行客户筛选，该选项也受限于分配的采集账号数据");
                }
                // Shown in every scope with a cap of 10.
                AddConcurrentProperty(298, "客户触达 : 最大线程数", Flow.Options.ConcurrentOptions.MaxTouchConcurrent, 10,
                    (x, v) => x.ConcurrentOptions.MaxTouchConcurrent = v,
                    "最多允许多少账号同时进行触达（私信/关注/点赞/评论），最大线程数也受限分配给触达的账号数量");
                // Uses the flag cached in OnInitialized, not a fresh platform check, and allows up
                // to 50.
                if (SupportApiMessage)
                {
                    AddConcurrentProperty(311, "协议私信 : 最大线程数", Flow.Options.ConcurrentOptions.MaxMessageConcurrent, 50,
                        (x, v) => x.ConcurrentOptions.MaxMessageConcurrent = v,
                        "最多允许多少账号同时进行私信（该设置只在仅开启私信触达时生效）");
                }
                builder.CloseElement();
                builder.CloseElement();
                break;

            // Any id without a case renders as plain text, so an unknown SelectTabId shows up on
            // screen rather than leaving the area blank.
            default:
                builder.OpenElement(324, "span");
                builder.AddContent(325, SelectTabId);
                builder.CloseElement();
                break;
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Dialog options callback: sets a localized title from the given key, makes the dialog modal
    /// and fixes its width at 700px.
    /// </summary>
    void OpenEnv(DialogOptions options)
    {
        options.Header.Title = Localizer["mtx:label.matrix.settings"];
        options.Modal = true;
        options.Width = "700px";
    }
}
