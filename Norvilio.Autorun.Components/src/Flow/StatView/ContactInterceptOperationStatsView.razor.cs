/*
 * Shows a flow's intercept-operation statistics as a sortable grid, with one row per operation
 * type. The grid asks for rows through a provider, and the provider calls the flow with the
 * request's sorting function, or with null when no column is sorted. The first column is a
 * template that shows the type's display text. Four numeric columns come from AddSortableColumn,
 * which places each column's parameters at fixed offsets from the sequence number it is given.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView
{
	public class ContactInterceptOperationStatsView : ComponentBase
	{
        private const string GridStyle = "<style>\r\n    th, td {\r\n        padding-inline: 8px !important;\r\n    }\r\n\r\n        th .col-title {\r\n            padding-inline: 0px !important;\r\n        }\r\n\r\n        th fluent-button {\r\n            width: 100% !important;\r\n        }\r\n\r\n            th fluent-button::part(control) {\r\n                padding: 0;\r\n            }\r\n</style>\r\n\r\n";

        private FluentDataGrid<AutoflowInterceptOperationConversionRate> DataGrid = null!;
        private GridItemsProvider<AutoflowInterceptOperationConversionRate> ItemsProvider = null!;

        [Parameter] public Autoflow Flow { get; set; } = null!;

        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IStringLocalizer Localizer { get; set; } = null!;

        protected override void OnInitialized()
        {
            ItemsProvider = async req =>
            {
                // GetSortByProperties is empty until a sortable header is clicked; in that case
                // null is passed instead of the request's ApplySorting function.
                var items = await Flow.GetInterceptOperationStatsAsync(req.GetSortByProperties().Count == 0
                        ? null
                        : req.ApplySorting,
                    req.CancellationToken);
                // The full returned list is handed over, and its length is used as the total, so
                // the grid does no paging of its own.
                return GridItemsProviderResult.From(
                    items: items,
                    totalItemCount: items.Count);
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, GridStyle);
            builder.OpenComponent<FluentDataGrid<AutoflowInterceptOperationConversionRate>>(1);
            builder.AddComponentParameter(2, "ItemsProvider", ItemsProvider);
            builder.AddComponentParameter(3, "Class", "w-full h-full");
            builder.AddComponentParameter(4, "ShowHover", true);
            builder.AddComponentParameter(5, "RowSize", DataGridRowSize.Medium);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildColumns);
            builder.AddComponentReferenceCapture(7, value => DataGrid = (FluentDataGrid<AutoflowInterceptOperationConversionRate>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it touches no instance state; everything it needs comes through the
        /// builder.
        /// </summary>
        private static void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TemplateColumn<AutoflowInterceptOperationConversionRate>>(0);
            builder.AddComponentParameter(1, "Title", "类型");
            // Each cell shows the row's OperationType through its ToDisplayText extension.
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment<AutoflowInterceptOperationConversionRate>)(item => cell => cell.AddContent(0, item.OperationType.ToDisplayText())));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "\r\n    ");
            // The base sequences step by 20 because the helper uses sequence through sequence+6.
            // The column blocks 10–16, 30–36, 50–56 and 70–76 therefore never collide with one
            // another or with the markup at 20, 40 and 60. Format "P1" prints the rate as a
            // percentage with one decimal, so 0.256 shows as about 25.6%, with spacing depending
            // on culture.
            AddSortableColumn(builder, 10, x => x.ConversionRate, "转化率", "P1");
            builder.AddMarkupContent(20, "\r\n    ");
            AddSortableColumn(builder, 30, x => x.Total, "累计截流");
            builder.AddMarkupContent(40, "\r\n    ");
            AddSortableColumn(builder, 50, x => x.Allow, "筛选通过");
            builder.AddMarkupContent(60, "\r\n    ");
            AddSortableColumn(builder, 70, x => x.Deny, "筛选拒绝");
        }

        /// <summary>
        /// Sets up one centered, 100px, sortable column. The property expression both reads the
        /// cell value and tells the grid what to sort by.
        /// </summary>
        private static void AddSortableColumn<TProp>(RenderTreeBuilder builder, int sequence,
            Expression<Func<AutoflowInterceptOperationConversionRate, TProp>> property, string title, string? format = null)
        {
            builder.OpenComponent<PropertyColumn<AutoflowInterceptOperationConversionRate, TProp>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Property", property);
            // With no format, sequence+2 is skipped; gaps in sequence numbers are allowed as long
            // as they stay in increasing order.
            if (format != null)
            {
                builder.AddComponentParameter(sequence + 2, "Format", format);
            }
            builder.AddComponentParameter(sequence + 3, "Title", title);
            // Marking the column sortable lets a header click fill the request's sort properties,
            // which the provider then passes on to the flow.
            builder.AddComponentParameter(sequence + 4, "Sortable", (bool?)true);
            builder.AddComponentParameter(sequence + 5, "Align", DataGridCellAlignment.Center);
            builder.AddComponentParameter(sequence + 6, "Width", "100px");
            builder.CloseComponent();
        }
    }
}
