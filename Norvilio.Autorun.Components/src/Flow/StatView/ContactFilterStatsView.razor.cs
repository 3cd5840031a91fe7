/*
 * Hosts a flow's contact-filter statistics behind a tab strip. The tab buttons take their labels
 * from Categories. A click stores the new index in CategoryIndex, and because the callback's
 * receiver is this component, it renders again. The content area then shows the child view for
 * that index: denial-reason statistics for the peer role or the customer role, or the match-score
 * grid. Flow is passed unchanged to whichever child is shown.
 */
using System.Collections.Generic;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView
{
    public class ContactFilterStatsView : ComponentBase
	{
        /// <summary>
        /// The order of the labels must match the index branches in BuildRenderTree: 0 is peer
        /// reasons, 1 is customer reasons, 2 is match scores.
        /// </summary>
        private string[] Categories = new[] { "同行筛选拒绝原因统计", "客户筛选拒绝原因统计", "AI评估分段统计" };
        /// <summary>
        /// Starts at 0, so the peer denial-reason view shows first.
        /// </summary>
        private int CategoryIndex = 0;

        [Parameter] public string? Class { get; set; }
        [Parameter] public string? Style { get; set; }
        [Parameter] public Autoflow Flow { get; set; } = null!;

        [Inject] private IStringLocalizer Localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The caller's Class is appended after the base layout classes; a null Class leaves
            // only a trailing space.
            builder.AddAttribute(1, "class", $"flex flex-col w-full h-full {Class}");
            builder.AddAttribute(2, "style", Style);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "flex items-center justify-between py-2 border-b-1 border-gray-200 px-6");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "flex gap-2 items-center h-9");
            builder.OpenComponent<TabButtonGroup>(7);
            builder.AddComponentParameter(8, "Items", (IReadOnlyList<string>)Categories);
            builder.AddComponentParameter(9, "SelectedIndex", (int?)CategoryIndex);
            // The callback only stores the index, and because the receiver is this component,
            // Blazor re-renders it afterwards, which swaps the content below.
            builder.AddComponentParameter(10, "SelectedIndexChanged", EventCallback.Factory.Create<int>(this, value => CategoryIndex = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(11, "\r\n    ");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "w-full h-full scroll-container pt-3 pl-4 pr-6 select-text");
            builder.AddAttribute(14, "style", "overflow-x:auto");
            // An index outside 0 to 2 renders an empty scroll container.
            if (CategoryIndex == 0)
            {
                // Tabs 0 and 1 use different sequence numbers (15 and 18) for the same component
                // type, so switching between them creates a new instance instead of updating the
                // old one with a new TargetRole.
                builder.OpenComponent<ContactFilterDeniedReasonStatsView>(15);
                builder.AddComponentParameter(16, "Flow", Flow);
                builder.AddComponentParameter(17, "TargetRole", TargetRole.Peer);
                builder.CloseComponent();
            }
            else if (CategoryIndex == 1)
            {
                builder.OpenComponent<ContactFilterDeniedReasonStatsView>(18);
                builder.AddComponentParameter(19, "Flow", Flow);
                builder.AddComponentParameter(20, "TargetRole", TargetRole.Customer);
                builder.CloseComponent();
            }
            else if (CategoryIndex == 2)
            {
                // This grid's own provider returns every band in one call, so it needs only Flow.
                builder.OpenComponent<ContactFilterMatchScoreStatsView>(21);
                builder.AddComponentParameter(22, "Flow", Flow);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
