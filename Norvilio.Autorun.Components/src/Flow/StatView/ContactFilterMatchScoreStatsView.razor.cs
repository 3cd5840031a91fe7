/*
 * Shows a flow's filter match-score statistics as a two-column grid, with one row per score band
 * and its count. OnInitialized runs first: it records whether the flow's business scope is B2B and
 * sets up a provider that fetches the statistics from the flow whenever the grid asks for rows.
 * BuildRenderTree writes a style block and then the grid. The grid's columns come from
 * BuildColumns, which sends each band cell to BuildRangeCell. BuildRangeCell turns the item's
 * Range into a score label and a description, and the B2B flag picks which of two descriptions is
 * shown.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Business;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView
{
	public class ContactFilterMatchScoreStatsView : ComponentBase
	{
        private const string GridStyle = "<style>\r\n    th, td {\r\n        padding-inline: 8px !important;\r\n    }\r\n\r\n    tr td {\r\n        height: 60px !important;\r\n    }\r\n\r\n    th .col-title {\r\n        padding-inline: 0px !important;\r\n    }\r\n\r\n    th fluent-button {\r\n        width: 100% !important;\r\n    }\r\n\r\n        th fluent-button::part(control) {\r\n            padding: 0;\r\n        }\r\n</style>\r\n\r\n";

        /// <summary>
        /// Set only in OnInitialized from the flow's business type; BuildRangeCell reads it on
        /// every render to choose between the B2B and the non-B2B description.
        /// </summary>
        private bool _tob = false;
        private FluentDataGrid<AutoflowFilterMatchScoreStatItem> DataGrid = null!;
        private GridItemsProvider<AutoflowFilterMatchScoreStatItem> ItemsProvider = null!;

        [Parameter] public Autoflow Flow { get; set; } = null!;

        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IStringLocalizer Localizer { get; set; } = null!;

        protected override void OnInitialized()
        {
            _tob = Flow.BusinessScope.BusinessType == BusinessType.B2B;
            // The provider ignores the request's start index, count and sort, and returns the
            // whole list. The total equals the list's length, so if five bands come back the grid
            // shows five rows with a total of 5.
            ItemsProvider = async req =>
            {
                var items = await Flow.GetFilterScoreStatsAsync(req.CancellationToken);
                return GridItemsProviderResult.From(
                    items: items,
                    totalItemCount: items.Count);
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style rules use plain th and td selectors, so they apply to every table cell on
            // the page, not only to this grid.
            builder.AddMarkupContent(0, GridStyle);
            builder.OpenComponent<FluentDataGrid<AutoflowFilterMatchScoreStatItem>>(1);
            builder.AddComponentParameter(2, "ItemsProvider", ItemsProvider);
            builder.AddComponentParameter(3, "Class", "w-full h-full");
            builder.AddComponentParameter(4, "ShowHover", true);
            builder.AddComponentParameter(5, "RowSize", DataGridRowSize.Medium);
            // Columns are declared as child content, and the grid builds its column set from the
            // column components rendered inside it.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildColumns);
            // DataGrid is filled in only after the grid has rendered, so it is null while the
            // first BuildRenderTree runs.
            builder.AddComponentReferenceCapture(7, value => DataGrid = (FluentDataGrid<AutoflowFilterMatchScoreStatItem>)value);
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<AutoflowFilterMatchScoreStatItem>>(0);
            builder.AddComponentParameter(1, "Title", "分段");
            // For each row item, this builds a fragment that passes the cell's builder and that
            // item to BuildRangeCell.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment<AutoflowFilterMatchScoreStatItem>)(item => cell => BuildRangeCell(cell, item)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n    ");
            builder.OpenComponent<PropertyColumn<AutoflowFilterMatchScoreStatItem, int>>(4);
            // The column reads Count through this expression; it is not marked sortable, and the
            // provider ignores sorting anyway.
            builder.AddComponentParameter(5, "Property", (Expression<Func<AutoflowFilterMatchScoreStatItem, int>>)(x => x.Count));
            builder.AddComponentParameter(6, "Title", "数量");
            builder.AddComponentParameter(7, "Align", DataGridCellAlignment.Center);
            builder.AddComponentParameter(8, "Width", "120px");
            builder.CloseComponent();
        }

        private void BuildRangeCell(RenderTreeBuilder builder, AutoflowFilterMatchScoreStatItem item)
        {
            // Ranges 1 to 4 map to descending score bands, and any other value (0, negative or
            // above 4) falls to the "0 ~ 19" band. For example, Range 3 yields the label "45 ~ 69"
            // and that band's two descriptions.
            var (label, tobText, tocText) = item.Range switch
            {
                1 => ("85 ~ 100",
                    "有明确商业经营属性的B端博主，属同行业/直接上下游/核心渠道/精准客群，内容高度聚焦，为直接潜在合作对象",
                    "同品类带货博主/商家，有明确经营属性，内容完全垂直，粉丝高度匹配"),
                2 => ("70 ~ 84",
                    "垂直行业服务/内容类博主，内容高度聚焦赛道，受众精准，但无直接产品交易属性",
                    "同品类垂直内容/测评博主，内容高度聚焦，粉丝精准，无直接带货经营属性"),
                3 => ("45 ~ 69",
                    "泛相关行业博主，或间接产业链配套，仅部分内容涉及相关领域，关联度一般",
                    "泛生活/好物类账号，仅部分内容涉及主营品类，垂直度不足"),
                4 => ("20 ~ 44",
                    "非商业个人博主，领域仅间接沾边，几乎不涉及对应行业内容",
                    "领域仅间接沾边，几乎不涉及对应品类，粉丝重合度极低"),
                _ => ("0 ~ 19",
                    "非B端主体，或与目标行业完全无关，或无有效信息可判定",
                    "内容完全无关，或无有效信息可判定"),
            };

            // The cell stacks the bold score label above a muted description line.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex flex-col gap-1");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "font-semibold");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "text-muted");
            // When the flow is B2B, the first description of the band is shown; otherwise the
            // second one is shown.
            builder.AddContent(7, _tob ? tobText : tocText);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
