/*
 * Renders one aria-hidden "mask-layer" div whose style draws a faint SVG grid with a cell size of
 * 32, masked by a transparent-to-black gradient and anchored to the bottom.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Layers;

public class GridLayerRenderder : ComponentBase
{
    /// <summary>
    /// The style is static, so it is built once for the type and every instance shares the same
    /// string.
    /// </summary>
    private static string style = StyleBuilder.Create(BackgroundGenerator.ToGridSvgBackgroundStyle(32, "rgb(15 23 42 / 0.04)"))
        .Append("mask-image: linear-gradient(transparent, black);")
        .Append("background-position: bottom;")
        .ToString();

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mask-layer border-b-1 border-gray-200");
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.AddAttribute(3, "style", style);
        builder.CloseElement();
    }
}
