/*
 * Lays out stat items as a grid of definition lists, each giving a name and a value.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Contents;

public class StatsContentRenderer : ComponentBase
{
    [Parameter] public StatsContent? Content { get; set; }

    /// <summary>
    /// Column count follows the item count, capped at four: 3 items give "ones-grid
    /// ones-grid-cols-3", 7 items give "ones-grid ones-grid-cols-4", and an empty list gives
    /// "ones-grid ones-grid-cols-0".
    /// </summary>
    private string GetGridClass()
    {
        if (Content.Items.Count > 4)
        {
            return "ones-grid ones-grid-cols-4";
        }

        return $"ones-grid ones-grid-cols-{Content.Items.Count}";
    }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", GetGridClass());
        // Each stat gets one dl, and every pass reuses the same sequence numbers because the loop
        // body repeats.
        foreach (var stat in Content.Items)
        {
            __builder.OpenElement(2, "dl");
            __builder.AddAttribute(3, "class", "flex max-w-xs flex-col gap-y-3");

            __builder.OpenElement(4, "dt");
            __builder.AddAttribute(5, "class", "text-base/7 text-ones-muted");
            __builder.AddContent(6, stat.Name);
            __builder.CloseElement();

            __builder.AddMarkupContent(7, "\r\n            ");

            __builder.OpenElement(8, "dd");
            // The order-first class draws the value before the name, though the dt comes first in
            // the markup.
            __builder.AddAttribute(9, "class", "order-first text-3xl font-semibold md:text-4xl");
            __builder.AddContent(10, stat.Value);
            __builder.CloseElement();

            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
