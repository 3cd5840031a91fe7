/*
 * Renders a section header as a column holding the title, subtitle and description in
 * RenderState.Language, each only when it is not blank, followed by a wrapping row of
 * ButtonRenderer children when Content has buttons. HorizontalAlign adds an alignment class to the
 * column.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Contents;

public class HeaderContentRenderer : ComponentBase
{
    [CascadingParameter]
    public RenderState RenderState { get; set; }

    [Parameter]
    public HeaderContent Content { get; set; }

    /// <summary>
    /// Start and any other value give null, which concatenates as an empty string and leaves a
    /// trailing space in the class list.
    /// </summary>
    string GetHorizontalAlignClass() => Content.HorizontalAlign switch
    {
        OneSiteAlign.Center => "h-center",
        OneSiteAlign.End => "h-end",
        _ => null
    };

    [Inject]
    IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col max-w-5xl w-full " + GetHorizontalAlignClass());

        // A null text object or a missing language entry gives null; the IsNullOrWhiteSpace checks
        // below also drop empty and blank text.
        string title = Content.Title?[RenderState.Language];
        string subtitle = Content.Subtitle?[RenderState.Language];
        string desc = Content.Description?[RenderState.Language];

        if (!string.IsNullOrWhiteSpace(title))
        {
            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class", "section-title");
            builder.AddContent(4, title);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(subtitle))
        {
            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "section-subtitle");
            builder.AddContent(7, subtitle);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(desc))
        {
            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "class", "section-desc");
            builder.AddContent(10, desc);
            builder.CloseElement();
        }

        // Buttons must not be null here; each ButtonRenderer reuses sequence numbers 13 and 14 on
        // every iteration, since Blazor expects fixed literals.
        if (Content.Buttons.Count > 0)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "flex items-center flex-wrap gap-6 mt-9");
            {
                foreach (Button button in Content.Buttons)
                {
                    builder.OpenComponent<ButtonRenderer>(13);
                    builder.AddComponentParameter(14, "Button", button);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
