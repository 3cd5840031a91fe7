/*
 * Lays out a whole page. An inline style block sets the primary colour and section container width
 * as :root CSS variables. An optional header shows the page title, and a main element renders each
 * section through SectionRenderer. An optional footer shows the current year. OnInitialized fills
 * in a default primary colour before the first render, so the style block always has a value. The
 * cascaded RenderState is consulted only for design mode, where dashed dividers separate the
 * sections.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components;

public class PageRenderer : ComponentBase
{
    [CascadingParameter] public RenderState DesignState { get; set; } = null!;

    [Parameter] public Page Page { get; set; } = null!;
    [Parameter] public RenderFragment<NewContentMenuContext>? NewContentMenu { get; set; }

    /// <summary>
    /// This runs once, before the first render. The default is written into the Page object itself
    /// and only when PrimaryColor is null, so a colour that is already set is kept.
    /// </summary>
    protected override void OnInitialized()
    {
        this.Page.PrimaryColor ??= (TailwindColor)"var(--color-slate-900)";
    }

    /// <summary>
    /// Xs through Xl map to container-4xl through container-8xl, and Auto shares Md's 6xl. Any
    /// other value makes the container full width at 100%.
    /// </summary>
    private string GetMaxWidth()
    {
        return this.Page.MaxWidth switch
        {
            OneSiteSize.Xs => "var(--container-4xl)",
            OneSiteSize.Sm => "var(--container-5xl)",
            OneSiteSize.Md => "var(--container-6xl)",
            OneSiteSize.Lg => "var(--container-7xl)",
            OneSiteSize.Xl => "var(--container-8xl)",
            OneSiteSize.Auto => "var(--container-6xl)",
            _ => "100%"
        };
    }

    /// <summary>
    /// When no background colour is set, the style is null and Blazor leaves the attribute off the
    /// main element.
    /// </summary>
    private string? GetMainStyle() => this.Page.Background.Color == null ? null : "background-color:" + this.Page.Background.Color.Value;

    private string? GetHeaderClass()
    {
        return null;
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The CSS variables are emitted on every render, so a change to PrimaryColor or MaxWidth
        // is reflected the next time the page renders.
        builder.OpenElement(0, "style");
        builder.AddMarkupContent(1, "\r\n    :root {\r\n        --color-ones-primary: ");
        builder.AddContent(2, Page.PrimaryColor?.Value);
        builder.AddMarkupContent(3, ";\r\n        --section-container-width: ");
        builder.AddContent(4, GetMaxWidth());
        builder.AddMarkupContent(5, ";\r\n    }\r\n");
        builder.CloseElement();

        if (Page.IsShowPageHeader)
        {
            builder.OpenElement(6, "header");
            builder.AddAttribute(7, "class", GetHeaderClass());

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container flex flex-col md:flex-row items-center gap-3 py-6");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "brand inline-flex gap-3 shrink-0");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "text-lg font-semibold");
            builder.AddContent(14, Page.Title);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(15, "\r\n\r\n            ");

            builder.OpenElement(16, "nav");
            builder.OpenElement(17, "ul");
            builder.AddAttribute(18, "class", "justify-center md:justify-end gap-4 sm:gap-6 md:gap-8 lg:gap-12");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(19, "main");
        builder.AddAttribute(20, "class", "flex flex-col w-full");
        builder.AddAttribute(21, "style", GetMainStyle());

        var sections = Page.Sections;
        for (var index = 0; index < sections.Count; index++)
        {
            var section = sections[index];
            // A section that has no page reference gets the current page before it is handed to
            // SectionRenderer. An existing reference is left as it is.
            section.Page ??= Page;

            builder.OpenComponent<SectionRenderer>(22);
            builder.AddComponentParameter(23, "Section", section);
            builder.AddComponentParameter(24, "NewContentMenu", NewContentMenu);
            builder.CloseComponent();

            // With three sections, for example, isLast is true only at index 2, so dividers appear
            // after indexes 0 and 1 and never after the final section.
            var isLast = index >= sections.Count - 1;
            if (DesignState.DesignMode && !isLast)
            {
                builder.AddMarkupContent(25, "<div class=\"border-1 border-dashed w-full\" style=\"border-color:#0473ce\"></div>");
            }
        }

        builder.CloseElement();

        if (Page.IsShowPageFooter)
        {
            builder.OpenElement(26, "footer");
            builder.AddAttribute(27, "class", "container mt-16");
            builder.AddMarkupContent(28, "<div class=\"border-t-1 border-gray-200 dark:border-gray-700\"></div>\r\n        ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "py-6 flex items-center justify-center gap-2 text-sm text-ones-hint");
            builder.OpenElement(31, "span");
            builder.AddMarkupContent(32, "Copyright © ");
            // The year is taken from UTC at render time, so it can differ from the local year
            // around New Year.
            builder.AddContent(33, DateTime.UtcNow.Year);
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n            ");
            builder.AddMarkupContent(35, "<span>All rights reserved</span>");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
