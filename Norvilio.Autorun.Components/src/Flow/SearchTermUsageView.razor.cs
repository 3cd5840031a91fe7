/*
 * Shows search-term usage statistics for one flow in a Fluent UI data grid, with a tab group that
 * picks the category. The selected CategoryIndex drives two things: which query ItemsProvider runs
 * and which columns BuildColumns emits. Changing a tab stores the new index and asks the captured
 * grid to reload, and the re-render that follows rebuilds the columns. Two database contexts are
 * opened in OnInitialized, kept for the component's lifetime, and released in Dispose. Count
 * columns for individual search operations appear only for operations the flow's platform
 * supports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.GeoNames;

namespace Norvilio.Autorun.Components.Flow;

public partial class SearchTermUsageView : ComponentBase, IDisposable
{
    /// <summary>
    /// Emitted as raw markup ahead of the layout on every render; it tightens cell padding and
    /// stretches the header sort buttons to the full column width.
    /// </summary>
    const string GridStyle =
        "<style>\n" +
        "    th, td {\n" +
        "        padding-inline: 8px !important;\n" +
        "    }\n\n" +
        "    th .col-title {\n" +
        "        padding-inline: 0px !important;\n" +
        "    }\n\n" +
        "    th fluent-button {\n" +
        "        width: 100% !important;\n" +
        "    }\n\n" +
        "    th fluent-button::part(control) {\n" +
        "        padding: 0;\n" +
        "    }\n" +
        "</style>";

    [Inject]
    MatrixState Matrix { get; set; }

    [Inject]
    IDbContextFactory<AutoflowDbContext> DbFactory { get; set; }
    [Inject]
    IDialogService DialogService { get; set; }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public Autoflow Flow { get; set; }

    /// <summary>
    /// Index into Categories. The value 0 or 1 picks one of the first two statistics, and any other
    /// value picks the country statistics.
    /// </summary>
    int CategoryIndex;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is only available after the first
    /// render.
    /// </summary>
    FluentDataGrid<SearchTermStatsViewModel> DataGrid;
    GridItemsProvider<SearchTermStatsViewModel> ItemsProvider;

    AutoflowDbContext DbContext;
    AutoflowEventDbContext EventDbContext;

    /// <summary>
    /// Tab titles in index order.
    /// </summary>
    string[] Categories;

    protected override void OnInitialized()
    {
        // The third title exists only when the platform supports location search, so CategoryIndex
        // can reach 2 only on such platforms.
        Categories = Flow.PlatformSupports.SupportLocationSearch
            ?
            [
                "关键词筛选转换统计",
                "关键词语种统计",
                "关键词国家地区统计",
            ]
            : [
                "关键词筛选转换统计",
                "关键词语种统计",
            ];

        // Both contexts live as long as the component and are disposed together in Dispose.
        DbContext = DbFactory.CreateDbContext();
        EventDbContext = Flow.CreateEventDbContext();

        // Runs whenever the grid loads or refreshes. It picks the query for the current category,
        // applies the grid's active sort, loads every row, and fills in each row's keyword from
        // the flow's search terms. The request's start index and count are not applied, so the
        // whole list is returned with its own length as the total.
        ItemsProvider = async req =>
        {
            IQueryable<SearchTermStatsViewModel> queryable;

            if (CategoryIndex == 0)
            {
                queryable = GetSearchFilterStatusStatsAsync();
            }
            else if (CategoryIndex == 1)
            {
                queryable = GetSearchLanguageCountStatsAsync();
            }
            else
            {
                queryable = GetSearchCountryResultCountAsync();
            }

            // Only the columns added as sortable (the total and the per-operation counts) can
            // produce a sort here.
            queryable = req.ApplySorting(queryable);

            var items = await queryable.ToListAsync(req.CancellationToken).ConfigureAwait(false);
            foreach (var item in items)
            {
                // A TermId of 0 skips the lookup, so Keyword keeps whatever the query produced. A
                // nonzero id with no matching term sets Keyword to null.
                if (item.TermId != 0)
                {
                    item.Keyword = Flow.SearchTerms.FirstOrDefault(x => x.Id == item.TermId)?.Term;
                }
            }
            return GridItemsProviderResult.From(items, items.Count);
        };
    }

    IQueryable<SearchTermStatsViewModel> GetSearchFilterStatusStatsAsync()
    {
        return null;
    }

    async Task CategoryIndexChanged(int index)
    {
        // The index must be stored before the refresh so ItemsProvider sees the new category. The
        // event callback's re-render then rebuilds the columns through BuildColumns.
        CategoryIndex = index;
        await DataGrid.RefreshDataAsync(true);
    }

    public void Dispose()
    {
        EventDbContext.Dispose();
        DbContext.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, GridStyle);

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "flex flex-col w-full h-full");
        builder.AddAttribute(3, "style", Style);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex items-center justify-between py-2 border-b-1 border-gray-200 px-6");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex gap-2 items-center h-9");
        builder.OpenComponent<TabButtonGroup>(8);
        // The tab group reports selection changes back through CategoryIndexChanged.
        builder.AddComponentParameter(9, "Items", (IReadOnlyList<string>)Categories);
        builder.AddComponentParameter(10, "SelectedIndex", (int?)CategoryIndex);
        builder.AddComponentParameter(11, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, CategoryIndexChanged));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(12, "<div class=\"flex items-center gap-4\"></div>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "w-full h-full scroll-container pt-3 pl-4 pr-6 select-text");
        builder.AddAttribute(16, "style", "overflow-x:auto");
        builder.OpenComponent<FluentDataGrid<SearchTermStatsViewModel>>(17);
        builder.AddComponentParameter(18, "ItemsProvider", ItemsProvider);
        builder.AddComponentParameter(19, "Class", "w-full h-full");
        builder.AddComponentParameter(20, "ShowHover", true);
        builder.AddComponentParameter(21, "RowSize", DataGridRowSize.Medium);
        // Columns are passed as a fragment, so they are rebuilt from the current CategoryIndex on
        // each render.
        builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildColumns);
        builder.AddComponentReferenceCapture(23, value => DataGrid = (FluentDataGrid<SearchTermStatsViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    void BuildColumns(RenderTreeBuilder builder)
    {
        // Each category's columns use their own sequence range (0–25, 30–35, 40–43). Switching
        // categories therefore makes the renderer replace columns rather than reuse a column bound
        // to a different property.
        if (CategoryIndex == 0)
        {
            AddPropertyColumn(builder, 0, x => x.Keyword, "关键词", width: "240px");
            AddPropertyColumn(builder, 10, x => x.TotalFilterAllow, "筛选通过");
            AddPropertyColumn(builder, 20, x => x.TotalFilterDeny, "筛选拒绝");
        }
        else if (CategoryIndex == 1)
        {
            AddPropertyColumn(builder, 30, x => x.Language, "语言", align: DataGridCellAlignment.Center);
        }
        else
        {
            RenderFragment<SearchTermStatsViewModel> countryTemplate = context => cell =>
            {
                // The cell stays empty when the row has no country code or the code is not in
                // CountryCodeInfo.Map. Otherwise it shows the entry's CnShort.
                if (context.CountryCode != null && CountryCodeInfo.Map.TryGetValue(context.CountryCode, out var info))
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, info.CnShort);
                    cell.CloseElement();
                }
            };

            builder.OpenComponent<TemplateColumn<SearchTermStatsViewModel>>(40);
            builder.AddComponentParameter(41, "Title", "国家地区");
            builder.AddComponentParameter(42, "Align", DataGridCellAlignment.Center);
            builder.AddComponentParameter(43, "ChildContent", countryTemplate);
            builder.CloseComponent();
        }

        // The total and operation columns follow every category's columns, at sequences 50 through
        // 105.
        AddPropertyColumn(builder, 50, x => x.Total, "总结果数", align: DataGridCellAlignment.Center, sortable: true);

        if (SupportsOperation(MatrixOperationType.UserSearch))
        {
            AddPropertyColumn(builder, 60, x => x.UserSearchCount, "用户搜索", align: DataGridCellAlignment.Center, sortable: true);
        }
        if (SupportsOperation(MatrixOperationType.PostSearch))
        {
            AddPropertyColumn(builder, 70, x => x.PostSearchCount, "帖子搜索", align: DataGridCellAlignment.Center, sortable: true);
        }
        if (SupportsOperation(MatrixOperationType.TagSearch))
        {
            AddPropertyColumn(builder, 80, x => x.TagSearchCount, "标签搜索", align: DataGridCellAlignment.Center, sortable: true);
        }
        if (SupportsOperation(MatrixOperationType.PageSearch))
        {
            AddPropertyColumn(builder, 90, x => x.PageSearchCount, "公共主页搜索", align: DataGridCellAlignment.Center, sortable: true);
        }
        if (SupportsOperation(MatrixOperationType.GroupSearch))
        {
            AddPropertyColumn(builder, 100, x => x.GroupSearchCount, "小组搜索", align: DataGridCellAlignment.Center, sortable: true);
        }
    }

    /// <summary>
    /// Any access level other than Unsupported counts as supported, so those operation columns are
    /// shown.
    /// </summary>
    bool SupportsOperation(MatrixOperationType operationType)
    {
        return Flow.PlatformSupports.GetOperationSupport(operationType) != OperationAccessLevel.Unsupported;
    }

    /// <summary>
    /// Each call uses sequence through sequence+5: Property at +1 and Title at +2, then Width,
    /// Align and Sortable at +3, +4 and +5, each only when given. Callers space their bases by 10,
    /// so base 50 occupies 50–55 and never overlaps base 60.
    /// </summary>
    static void AddPropertyColumn<TProp>(
        RenderTreeBuilder builder,
        int sequence,
        Expression<Func<SearchTermStatsViewModel, TProp>> property,
        string title,
        string width = null,
        DataGridCellAlignment? align = null,
        bool? sortable = null)
    {
        builder.OpenComponent<PropertyColumn<SearchTermStatsViewModel, TProp>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Property", property);
        builder.AddComponentParameter(sequence + 2, "Title", title);
        if (width != null)
        {
            builder.AddComponentParameter(sequence + 3, "Width", width);
        }
        if (align != null)
        {
            builder.AddComponentParameter(sequence + 4, "Align", align.Value);
        }
        if (sortable != null)
        {
            builder.AddComponentParameter(sequence + 5, "Sortable", sortable);
        }
        builder.CloseComponent();
    }

    /// <summary>
    /// One grid row. Besides the total and per-operation counts, the remaining fields depend on the
    /// category: keyword and filter counts, language, or country code.
    /// </summary>
    class SearchTermStatsViewModel
    {
        public long TermId { get; set; }
        public string Keyword { get; set; }
        public string Language { get; set; }
        public string CountryCode { get; set; }

        public long Total { get; set; }

        public long UserSearchCount { get; set; }
        public long PageSearchCount { get; set; }
        public long PostSearchCount { get; set; }
        public long GroupSearchCount { get; set; }
        public long TagSearchCount { get; set; }

        public long TotalFilterAllow { get; set; }
        public long TotalFilterDeny { get; set; }
    }

    class SearchGroupModel
    {
        public long TermId { get; set; }
        public string Language { get; set; }
        public MatrixOperationType OperationType { get; set; }
        public long SearchCount { get; set; }
    }
}
