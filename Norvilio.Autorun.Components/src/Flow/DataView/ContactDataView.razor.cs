/*
 * Shows the contacts an Autoflow has filtered, for either the consumer or the business target
 * role, in a paged Fluent UI data grid with category tabs, a toolbar and a pager. OnInitialized
 * derives the role flag, maps the selected tab to a FilterStatus and builds the items provider.
 * The grid calls that provider on every refresh; it queries the flow's data database, applies any
 * local filter options, counts, sorts and pages. Flow events that match the displayed role and
 * status cause rate-limited refreshes, and export events only re-render. BuildRenderTree and
 * BuildColumns read the same ToC, FilterStatus and PlatformSupports state, so the visible columns
 * follow the selected tab and the platform's declared fields.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk.Unofficial;
using Norvilio.Tracer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Lantern;
using Welrevel.Extensions;
using System.Linq.Expressions;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Flow.DataView;

public partial class ContactDataView : ComponentBase, IDisposable
{
    /// <summary>
    /// Set by the component reference capture when the grid is rendered and stays null until then,
    /// which is why OnEvent checks it before refreshing.
    /// </summary>
    private FluentDataGrid<SocialContact> DataGrid = null!;
    /// <summary>
    /// Assigned once in SetItemProvider; the delegate reads FilterStatus, ToC and
    /// LocalFilterOptions each time it runs, so changing them and refreshing the grid is enough to
    /// change the query.
    /// </summary>
    private GridItemsProvider<SocialContact> ItemsProvider = null!;

    /// <summary>
    /// The page most recently returned by the items provider. It is written from the provider's
    /// continuation, which may not be on the render thread.
    /// </summary>
    private List<SocialContact>? CurrentItems;

    /// <summary>
    /// The provider also uses ItemsPerPage as its Take size, so this one value sets both the grid
    /// page size and the query page size.
    /// </summary>
    private PaginationState Pagination = new PaginationState
    {
        ItemsPerPage = 20
    };

    /// <summary>
    /// 分类索引状态
    /// </summary>
    private int CategoryIndex;

    /// <summary>
    /// True when TargetRole is ToC. It is computed once in OnInitialized and chooses the consumer
    /// or business state table, the tab set, the category mapping and several columns.
    /// </summary>
    private bool ToC;

    /// <summary>
    /// 筛选状态
    /// </summary>
    private FilterStatus FilterStatus;

    /// <summary>
    /// Api 声明的功能支持级别
    /// </summary>
    private MatrixPlatformApiSupports PlatformSupports = null!;

    /// <summary>
    /// 本地筛选条件
    /// </summary>
    private ContactFilterOptions LocalFilterOptions = new();

    /// <summary>
    /// The four counters only feed the tab labels, for example "(12)" after each category name.
    /// </summary>
    private int PendingCount;
    private int AllowCount;
    private int DenyCount;
    private int ReviewCount;

    /// <summary>
    /// Event-driven refreshes go through this limiter, built with Debounce(2000, false), so a burst
    /// of flow events does not cause a burst of grid reloads.
    /// </summary>
    private readonly RateLimiter _rateLimiter = RateLimiter.Debounce(2000, false);

    [Parameter]
    public required Autoflow Flow { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public required TargetRole TargetRole { get; set; }

    [Inject]
    private ILanternApp App { get; set; } = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
    
    

    /// <summary>
    /// The order matters: ToC must be set before UpdateFilterStatus, because the category-to-status
    /// mapping depends on it, and before the grid's first provider call.
    /// </summary>
    protected override void OnInitialized()
    {
        PlatformSupports = Flow.PlatformSupports;

        ToC = TargetRole == TargetRole.ToC;
        UpdateFilterStatus();
        SetItemProvider();
        // These three subscriptions are removed in Dispose.
        Flow.ExportCompleted += OnExportCompleted;
        Flow.ExportStarting += OnExportStarting;
        Flow.Events += OnEvent;
        
        // The grid updates TotalItemCount after each provider call. Re-rendering here refreshes
        // the total label, the pager and the empty-state switch. InvokeAsync is needed because the
        // provider continues with ConfigureAwait(false) and may raise this off the render thread.
        Pagination.TotalItemCountChanged += (sender, eventArgs) =>
        {
            InvokeAsync(StateHasChanged);
        };
        
        // Started on the thread pool and not awaited, so initialization does not wait for it.
        _ = Task.Run(UpdateCountAsync);
    }

    private void SetItemProvider()
    {
        // Each call opens its own short-lived DbContext from the flow's factory. It is disposed
        // when the delegate returns, after the page has been materialized with ToListAsync.
        ItemsProvider = async req =>
        {
            using var db = Flow.DataDbFactory.CreateDbContext();
            IQueryable<SocialContact> query;
            if (ToC)
            {
                // Rows are limited to this flow and to the FilterStatus of the selected tab. Both
                // sides are cast to int, so the entity's status and the component's FilterStatus
                // are compared by numeric value.
                var results = db.ConsumerFilterStates
                    .AsNoTracking()
                    .Where(x => x.FlowId == Flow.Id && (int)x.FilterStatus == (int)FilterStatus);
                
                // The newest-filtered-first default applies only when the user has not picked a
                // sort column. It is placed before the projection, so it orders the state rows
                // themselves.
                if (req.SortColumns.Count == 0)
                {
                    results = results.OrderByDescending(x => x.FilteredAt);
                }
                
                // The selector expression turns state rows into SocialContact while the query
                // stays IQueryable. That keeps the later local filter, sorting and paging
                // translatable to SQL.
                query = results.Select(SocialContact.ConsumerSelectorExpression);
            }
            else
            {
                // The business branch mirrors the consumer branch, but over the business state
                // table and its own selector.
                var results = db.BusinessFilterStates
                    .AsNoTracking()
                    .Where(x => x.FlowId == Flow.Id && (int)x.FilterStatus == (int)FilterStatus);
                
                if (req.SortColumns.Count == 0)
                {
                    results = results.OrderByDescending(x => x.FilteredAt);
                }
                
                query = results.Select(SocialContact.BusinessSelectorExpression);
            }

            // The local filter is applied before counting, so the total and the page count reflect
            // only the filtered rows.
            if (LocalFilterOptions.FilterProperties.Count > 0)
            {
                query = LocalFilterOptions.Apply(query);
            }

            // Counting before ApplySorting gives the same number while keeping ORDER BY out of the
            // count query.
            var totalItem = await query.CountAsync(req.CancellationToken).ConfigureAwait(false);

            if (req.SortColumns.Count > 0)
            {
                // A user-chosen sort is applied after the projection, so it works on SocialContact
                // properties such as those given to GridSort in BuildColumns.
                query = req.ApplySorting(query);
            }

            // StartIndex comes from the grid. With 20 per page, page index 2 gives
            // Skip(40).Take(20).
            var items = await query
                .Skip(req.StartIndex)
                .Take(Pagination.ItemsPerPage)
                .ToListAsync(req.CancellationToken)
                .ConfigureAwait(false);

            CurrentItems = items;

            return GridItemsProviderResult.From(CurrentItems, totalItem);
        };
    }
    
    /// <summary>
    /// Clicking the tab that is already selected does nothing. Otherwise the new index is mapped to
    /// a status and the grid reloads with force set to true, because the same provider now queries
    /// a different status.
    /// </summary>
    private Task CategoryIndexChanged(int index)
    {
        if (CategoryIndex == index)
        {
            return Task.CompletedTask;
        }
        CategoryIndex = index;
        UpdateFilterStatus();
        return DataGrid.RefreshDataAsync(true);
    }

    /// <summary>
    /// The index order matches the tab labels built in BuildRenderTree. For ToC, 0 is Allow, 1 is
    /// Deny and any other index is NotYet. For business, 0 is UnderReview, 1 Allow, 2 Deny and any
    /// other index is NotYet, so index 3, the fourth business tab, is the pending list.
    /// </summary>
    private void UpdateFilterStatus()
    {
        if (ToC)
        {
            FilterStatus = CategoryIndex switch
            {
                0 => FilterStatus.Allow,
                1 => FilterStatus.Deny,
                _ => FilterStatus.NotYet
            };
        }
        else
        {
            FilterStatus = CategoryIndex switch
            {
                0 => FilterStatus.UnderReview,
                1 => FilterStatus.Allow,
                2 => FilterStatus.Deny,
                _ => FilterStatus.NotYet
            };
        }
    }
    
    /// <summary>
    /// The guard keeps the index from moving past the last page. The returned task is discarded
    /// because the grid itself reacts to the page change.
    /// </summary>
    private void NextPage()
    {
        if (Pagination.CurrentPageIndex >= Pagination.LastPageIndex)
        {
            return;
        }
        _ = Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex + 1);
    }

    private void ToFirstPage()
    {
        if (Pagination.CurrentPageIndex == 0)
        {
            return;
        }

        _ = Pagination.SetCurrentPageIndexAsync(0);
    }

    /// <summary>
    /// When LastPageIndex is still null, before any total is known, nothing happens.
    /// </summary>
    private void ToLastPage()
    {
        if (Pagination.LastPageIndex == null || Pagination.CurrentPageIndex >= Pagination.LastPageIndex)
        {
            return;
        }

        _ = Pagination.SetCurrentPageIndexAsync(Pagination.LastPageIndex.Value);
    }
    
    private void PreviousPage()
    {
        if (Pagination.CurrentPageIndex == 0)
        {
            return;
        }
        _ = Pagination.SetCurrentPageIndexAsync(Pagination.CurrentPageIndex - 1);
    }

    /// <summary>
    /// Both export handlers only re-render, so the Export button's Loading state, bound to
    /// Flow.Exporting, is redrawn.
    /// </summary>
    private void OnExportCompleted(string error)
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnExportStarting()
    {
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The grid is refreshed only when every event in the batch concerns the displayed role and
    /// status and none is a User target or a Touch node. For example, one Deny event while the
    /// Allow tab is open is enough to skip the whole batch. Nothing is refreshed while a local
    /// filter is active or while App.IsActive is false.
    /// </summary>
    private void OnEvent(IReadOnlyList<AutoflowEventLog> events)
    {
        // 如果存在本地筛选条件，前台已应用了本地筛选，不再重复刷新
        if (LocalFilterOptions.FilterProperties.Count > 0)
        {
            return;
        }
        if (!App.IsActive)
        {
            return;
        }
        var filter = events.Any(
            x => x.TargetType == TargetType.User
                 || x.NodeKind == AutoflowNodeKind.Touch
                 || x.TargetRole != TargetRole
                 || x.FilterStatus != FilterStatus
        );

        if (filter)
        {
            return;
        }

        if (DataGrid == null)
        {
            return;
        }

        // The refresh is run through InvokeAsync so it happens on the render thread. The second
        // call is started after the grid has reloaded and is not awaited.
        _rateLimiter.Invoke(() => InvokeAsync(async () =>
        {
            await DataGrid.RefreshDataAsync();
            _ = UpdateCountAsync();
        }));
    }

    /// <summary>
    /// Unsubscribes the handlers added in OnInitialized and disposes the limiter, so a pending
    /// refresh cannot reach this component after it is removed.
    /// </summary>
    public void Dispose()
    {
        Flow.Events -= OnEvent;
        Flow.ExportCompleted -= OnExportCompleted;
        Flow.ExportStarting -= OnExportStarting;
        _rateLimiter.Dispose();
    }

    /// <summary>
    /// The layout is a toolbar, the grid area and a footer. The Style parameter goes on the inner
    /// column container, not the outer div.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex w-full h-full min-h-0");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col w-full h-full min-w-0");
        builder.AddAttribute(4, "style", Style);

        // 顶部工具栏
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center justify-between py-2 border-b-1 border-gray-200 px-4");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flex gap-3 items-center");
        builder.OpenComponent<TabButtonGroup>(9);
        // The label lists must stay in the same order as the mappings in UpdateFilterStatus: three
        // tabs for ToC and four for business, each with its count in parentheses.
        builder.AddComponentParameter(10, "Items", (IReadOnlyList<string>)(ToC
            ? new[] { $"已通过 ({AllowCount})", $"已拒绝 ({DenyCount})", $"待筛选 ({PendingCount})" }
            : new[] { $"待审核 ({ReviewCount})", $"已通过 ({AllowCount})", $"已拒绝 ({DenyCount})", $"待筛选 ({PendingCount})" }));
        builder.AddComponentParameter(11, "SelectedIndex", (int?)CategoryIndex);
        // The callback is created with this as receiver, so the component re-renders after the
        // category changes.
        builder.AddComponentParameter(12, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, CategoryIndexChanged));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "flex gap-3 items-center");
        AddToolbarButton(builder, 15, Set, new Icons.Regular.Size20.TagReset(), "批量修改");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "flex items-center");
        AddToolbarButton(builder, 18, Filter, new Icons.Regular.Size20.Filter(), "条件查询");
        // The clear button appears only while local filter options are active, so it shows and
        // hides with the same condition that OnEvent and the provider check.
        if (LocalFilterOptions.FilterProperties.Count > 0)
        {
            builder.AddMarkupContent(19, "<div class=\"border-l-1 border-gray-300 h-6 mx-1\"></div>");
            builder.OpenComponent<FluentButton>(20);
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
            builder.AddComponentParameter(22, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<FluentIcon<Icons.Regular.Size16.Dismiss>>(0);
                content.AddComponentParameter(1, "Color", (Color?)Color.Error);
                content.AddComponentParameter(2, "Value", new Icons.Regular.Size16.Dismiss());
                content.AddComponentParameter(3, "Slot", "end");
                content.CloseComponent();
                content.AddMarkupContent(4, "<span class=\"text-error\">清除</span>");
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 数据表格
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "w-full h-full scroll-container pt-3 px-2 select-text min-w-0");
        builder.AddAttribute(32, "style", "overflow-x:auto");
        // TotalItemCount is null until the grid has loaded once, so the grid renders first and its
        // provider runs. Only after a load returns 0 rows is the grid replaced by the empty
        // placeholder.
        if (Pagination.TotalItemCount == 0)
        {
            builder.AddMarkupContent(33, "<div class=\"flex items-center justify-center w-full h-full pb-10 text-base text-muted\">暂无数据</div>");
        }
        else
        {
            builder.OpenComponent<FluentDataGrid<SocialContact>>(34);
            builder.AddComponentParameter(35, "ItemsProvider", ItemsProvider);
            builder.AddComponentParameter(36, "Class", "w-full h-full");
            builder.AddComponentParameter(37, "ShowHover", true);
            builder.AddComponentParameter(38, "OnRowClick", EventCallback.Factory.Create<FluentDataGridRow<SocialContact>>(this, row => OnRowClick(row.Item)));
            builder.AddComponentParameter(39, "RowSize", DataGridRowSize.Medium);
            builder.AddComponentParameter(40, "Pagination", Pagination);
            builder.AddComponentParameter(41, "LoadingContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, "<div class=\"flex items-center h-full justify-center text-muted text-base\" style=\"width:calc(100vw - 360px);font-weight:500;\">正在加载...</div>")));
            builder.AddComponentParameter(42, "ChildContent", (RenderFragment)BuildColumns);
            // The captured reference is what CategoryIndexChanged and OnEvent call
            // RefreshDataAsync on.
            builder.AddComponentReferenceCapture(43, value => DataGrid = (FluentDataGrid<SocialContact>)value);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // 底部导出与分页
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "flex items-center justify-between border-t-1 border-gray-200 px-4 min-h-10");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "flex gap-3 items-center");
        // Passing Flow.Exporting makes only the Export button show a loading state. The export
        // event handlers re-render the component so the state is kept current.
        AddToolbarButton(builder, 54, Export, new Icons.Regular.Size20.ArrowDownload(), "导出", Flow.Exporting);
        builder.CloseElement();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "flex items-center gap-4");
        builder.OpenElement(57, "div");
        builder.AddContent(58, $"共 {Pagination.TotalItemCount} 条");
        builder.CloseElement();
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "flex items-center");
        AddPageButton(builder, 61, ToFirstPage, Pagination.CurrentPageIndex == 0, new Icons.Regular.Size20.ChevronDoubleLeft());
        AddPageButton(builder, 62, PreviousPage, Pagination.CurrentPageIndex == 0, new Icons.Regular.Size20.ChevronLeft());
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "px-3");
        // LastPageIndex is zero-based, so 45 items at 20 per page give LastPageIndex 2 and the
        // label reads "1 / 3". Before any total is known it shows one page.
        var pageCount = Pagination.LastPageIndex.HasValue ? Pagination.LastPageIndex.Value + 1 : 1;
        builder.AddContent(65, $"{Pagination.CurrentPageIndex + 1} / {pageCount}");
        builder.CloseElement();
        // Both comparisons use a nullable LastPageIndex; when it is null they are false and the
        // buttons stay enabled.
        AddPageButton(builder, 66, NextPage, Pagination.CurrentPageIndex == Pagination.LastPageIndex, new Icons.Regular.Size20.ChevronRight());
        AddPageButton(builder, 67, ToLastPage, Pagination.CurrentPageIndex >= Pagination.LastPageIndex, new Icons.Regular.Size20.ChevronDoubleRight());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The columns depend on the role, the selected status and the platform's declared
    /// FilterFields. Each column has its own sequence block (10, 20 and so on), so columns that
    /// appear or vanish are matched by sequence when the grid re-renders.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<SocialContact>>(0);
        builder.AddComponentParameter(1, "Title", "筛选");
        builder.AddComponentParameter(2, "Sortable", (bool?)true);
        builder.AddComponentParameter(3, "Align", DataGridCellAlignment.Center);
        builder.AddComponentParameter(4, "Width", "70px");
        // The status column sorts by the raw FilterStatus value, while its cell shows colored
        // display text.
        builder.AddComponentParameter(5, "SortBy", GridSort<SocialContact>.ByAscending(x => x.FilterStatus));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment<SocialContact>)(context => content =>
        {
            content.OpenElement(0, "span");
            content.AddAttribute(1, "style", StyleExtensions.GetColorStyle(context.FilterStatus));
            content.AddContent(2, DisplayTextExtensions.ToDisplayText(context.FilterStatus));
            content.CloseElement();
        }));
        builder.CloseComponent();

        // For ToC, Deny adds the reason column and Allow adds the touch count. Business roles get
        // their own status-specific columns in the branches below.
        if (ToC)
        {
            if (FilterStatus == FilterStatus.Deny)
            {
                AddPropertyColumn(builder, 10, x => x.FilterDeniedReason.ToDisplayText(), "拒绝原因", width: "140px");
            }
            else if (FilterStatus == FilterStatus.Allow)
            {
                AddPropertyColumn(builder, 20, x => x.TouchExecuteCount, "触达", width: "70px",
                    sortBy: GridSort<SocialContact>.ByAscending(x => x.TouchExecuteCount));
            }
        }
        else if (FilterStatus == FilterStatus.Deny)
        {
            builder.OpenComponent<TemplateColumn<SocialContact>>(30);
            builder.AddComponentParameter(31, "Title", "拒绝原因");
            builder.AddComponentParameter(32, "Align", DataGridCellAlignment.Center);
            builder.AddComponentParameter(33, "Width", "150px");
            builder.AddComponentParameter(34, "ChildContent", (RenderFragment<SocialContact>)(context => content =>
            {
                // A low-match denial with a known score also shows the score, for example "(42%)"
                // after the reason text; every other denial shows the reason alone, or an empty
                // string when the display text is null.
                if (context.FilterDeniedReason == FilterDeniedReason.LowMatchScore && context.FilterScore.HasValue)
                {
                    content.AddContent(0, $"{context.FilterDeniedReason.ToDisplayText()} ({context.FilterScore}%)");
                    return;
                }
                content.AddContent(1, context.FilterDeniedReason.ToDisplayText() ?? "");
            }));
            builder.CloseComponent();
        }
        else if (FilterStatus == FilterStatus.Allow)
        {
            // The score is formatted with a percent sign, or left null when no score exists.
            // Sorting uses the numeric FilterScore rather than the formatted text.
            AddPropertyColumn(builder, 40, x => x.FilterScore == null ? null : $"{x.FilterScore}%", "匹配", width: "70px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.FilterScore));
            AddPropertyColumn(builder, 50, x => x.InterceptExecuteCount, "截流", width: "70px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.InterceptExecuteCount));
            // The touch column appears for business Allow lists only when the flow's business type
            // is B2C.
            if (Flow.BusinessScope.BusinessType == BusinessType.B2C)
            {
                AddPropertyColumn(builder, 60, x => x.TouchExecuteCount, "触达", width: "70px",
                    sortBy: GridSort<SocialContact>.ByAscending(x => x.TouchExecuteCount));
            }
        }
        else if (FilterStatus == FilterStatus.UnderReview)
        {
            AddPropertyColumn(builder, 70, x => x.FilterScore == null ? null : $"{x.FilterScore}%", "匹配", width: "70px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.FilterScore));
        }

        // The CanMessage column needs three things: a filtered status, a consumer-facing role
        // (ToC, or a business flow of type B2C), and a platform that declares the CanMessage
        // field.
        if (FilterStatus != FilterStatus.NotYet
            && (TargetRole == TargetRole.ToC || Flow.BusinessScope.BusinessType == BusinessType.B2C)
            && PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.CanMessage))
        {
            AddPropertyColumn(builder, 80, x => x.CanMessage.ToDisplayText(), "强私", width: "64px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.CanMessage));
        }

        builder.OpenComponent<TemplateColumn<SocialContact>>(90);
        builder.AddComponentParameter(91, "Title", "账号");
        builder.AddComponentParameter(92, "Width", "200px");
        builder.AddComponentParameter(93, "ChildContent", (RenderFragment<SocialContact>)(context => content =>
        {
            content.OpenComponent<SociaTargetAvatar>(0);
            content.AddComponentParameter(1, "Target", (ISocialTarget)context);
            content.AddComponentParameter(2, "ShowUsername", true);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.Region))
        {
            AddPropertyColumn(builder, 100, x => x.Region, "地区");
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.Language))
        {
            AddPropertyColumn(builder, 110, x => x.Language, "语言");
        }
        if (ToC)
        {
            // Gender and age are shown when the platform declares the field itself, or declares
            // FaceAnalysis, which can also supply them.
            if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.Gender) || PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.FaceAnalysis))
            {
                AddPropertyColumn(builder, 120, x => x.Gender.ToDisplayText(), "性别", width: "72px",
                    sortBy: GridSort<SocialContact>.ByAscending(x => x.Gender));
            }
            if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.Birthday) || PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.FaceAnalysis))
            {
                AddPropertyColumn(builder, 130, x => x.Birthday.ToAge(), "年龄", width: "64px",
                    sortBy: GridSort<SocialContact>.ByAscending(x => x.Birthday));
            }
        }
        // The last-active column appears if the platform declares the field or supports the
        // GetUserActivity operation at any level other than None.
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.LastActiveAt)
            || PlatformSupports.GetOperationSupport(MatrixOperationType.GetUserActivity) != OperationAccessLevel.None)
        {
            AddPropertyColumn(builder, 140, x => UnixTimeExtensions.ToDisplayRecentTime(x.LastActiveAt), "最近活跃",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.LastActiveAt));
        }

        // Phone, email and bio are always shown and left-aligned, whatever the platform declares.
        AddPropertyColumn(builder, 150, x => x.Phone, "电话", center: false);
        AddPropertyColumn(builder, 160, x => x.Email, "邮箱", center: false);
        AddPropertyColumn(builder, 170, x => x.Bio, "签名", center: false);

        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.Category))
        {
            AddPropertyColumn(builder, 180, x => x.Category, "分类", center: false);
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.PostCount))
        {
            // The count columns are marked Sortable without an explicit SortBy, so they sort on
            // the column's own property.
            AddPropertyColumn(builder, 190, x => x.PostCount, "帖子", width: "80px", sortable: true);
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.FollowerCount))
        {
            AddPropertyColumn(builder, 200, x => x.FollowerCount, "粉丝", width: "80px", sortable: true);
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.FollowingCount))
        {
            AddPropertyColumn(builder, 210, x => x.FollowingCount, "关注", width: "80px", sortable: true);
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.FriendCount))
        {
            AddPropertyColumn(builder, 220, x => x.FriendCount, "好友", width: "80px", sortable: true);
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.IsPrivate))
        {
            AddPropertyColumn(builder, 230, x => x.IsPrivate.ToDisplayText(), "私密", width: "64px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.IsPrivate));
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.IsBusiness))
        {
            AddPropertyColumn(builder, 240, x => x.IsBusiness.ToDisplayText(), "商业", width: "64px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.IsBusiness));
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.IsVerified))
        {
            AddPropertyColumn(builder, 250, x => x.IsVerified.ToDisplayText(), "认证", width: "64px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.IsVerified));
        }
        if (PlatformSupports.FilterFields.HasFlag(AutoflowUserFields.IsSeller))
        {
            AddPropertyColumn(builder, 260, x => x.IsSeller.ToDisplayText(), "卖家", width: "64px",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.IsSeller));
        }
        // Filter time is shown for every status except NotYet.
        if (FilterStatus != FilterStatus.NotYet)
        {
            AddPropertyColumn(builder, 270, x => UnixTimeExtensions.ToDisplayDateTime(x.FilteredAt), "筛选时间",
                sortBy: GridSort<SocialContact>.ByAscending(x => x.FilteredAt));
        }

        AddPropertyColumn(builder, 280, x => UnixTimeExtensions.ToDisplayDateTime(x.UpdatedAt), "最后更新",
            sortBy: GridSort<SocialContact>.ByAscending(x => x.UpdatedAt));
        AddPropertyColumn(builder, 290, x => UnixTimeExtensions.ToDisplayDateTime(x.CreatedAt), "创建时间",
            sortBy: GridSort<SocialContact>.ByAscending(x => x.CreatedAt));
    }

    /// <summary>
    /// Optional parameters are added only when set, so an unset width, alignment or sort leaves the
    /// column's own default in place. The inner sequence numbers 1 to 6 are fixed so each parameter
    /// keeps its slot whichever ones are present.
    /// </summary>
    private static void AddPropertyColumn<TProp>(
        RenderTreeBuilder builder,
        int sequence,
        Expression<Func<SocialContact, TProp>> property,
        string title,
        bool center = true,
        string? width = null,
        bool sortable = false,
        GridSort<SocialContact>? sortBy = null)
    {
        builder.OpenComponent<PropertyColumn<SocialContact, TProp>>(sequence);
        builder.AddComponentParameter(1, "Property", property);
        builder.AddComponentParameter(2, "Title", title);
        if (sortable)
        {
            builder.AddComponentParameter(3, "Sortable", (bool?)true);
        }
        if (center)
        {
            builder.AddComponentParameter(4, "Align", DataGridCellAlignment.Center);
        }
        if (width != null)
        {
            builder.AddComponentParameter(5, "Width", width);
        }
        if (sortBy != null)
        {
            builder.AddComponentParameter(6, "SortBy", sortBy);
        }
        builder.CloseComponent();
    }

    /// <summary>
    /// Loading is added only when a value is passed, so only the Export button receives it. The
    /// click callback is bound to this component, so the component re-renders after the handler
    /// finishes.
    /// </summary>
    private void AddToolbarButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, Icon icon, string text, bool? loading = null)
    {
        builder.OpenComponent<FluentButton>(sequence);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        if (loading.HasValue)
        {
            builder.AddComponentParameter(3, "Loading", loading.Value);
        }
        builder.AddComponentParameter(4, "IconStart", icon);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The icon-only pager buttons take their disabled state from the caller, so each guard in
    /// BuildRenderTree and the matching navigation method keep the button from doing anything at
    /// the ends of the page range.
    /// </summary>
    private void AddPageButton(RenderTreeBuilder builder, int sequence, Action onClick, bool disabled, Icon icon)
    {
        builder.OpenComponent<FluentButton>(sequence);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, "IconOnly", true);
        builder.AddComponentParameter(3, "Disabled", disabled);
        builder.AddComponentParameter(4, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
        builder.AddComponentParameter(5, "IconStart", icon);
        builder.CloseComponent();
    }
}
