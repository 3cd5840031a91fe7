/*
 * Renders the text of a TextContent as a paragraph with the text class, or renders nothing when
 * Text is null.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Contents;

public class TextContentRenderer : ComponentBase
{
    [Parameter]
    public TextContent? Content { get; set; }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Content itself must be set; only a null Text is skipped.
        if (Content.Text != null)
        {
            __builder.OpenElement(0, "p");
            __builder.AddAttribute(1, "class", "text");
            __builder.AddContent(2, Content.Text?.ToString());
            __builder.CloseElement();
        }
    }
}
