/*
 * Renders one page section as a section element containing an inner container, a background, a
 * grid of content blocks and, in design mode, toolbars. Clicks on the section or on a content
 * block call RenderState.Select. Toolbar buttons call RenderState to move, add or remove items.
 * Each content block is drawn by a DynamicComponent whose renderer type is chosen from the
 * content's runtime type. An id made once in OnInitialized anchors the "add content" button, and
 * the caller's NewContentMenu fragment renders the menu for it through a shared
 * NewContentMenuContext.
 */
using Norvilio.OneSite.Components.Contents;
using Norvilio.OneSite.Components.Layers;
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components;

public class SectionRenderer : ComponentBase
{
    /// <summary>
    /// The icon constants are emitted as MarkupString, so Blazor inserts them as raw SVG markup
    /// instead of encoding them as text.
    /// </summary>
    private const string MoveUpIcon = "<svg style=\"width: 20px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 20 20\" aria-hidden=\"true\"><path d=\"M3.13 9.16a.5.5 0 1 0 .74.68L9.5 3.67V17.5a.5.5 0 1 0 1 0V3.67l5.63 6.17a.5.5 0 0 0 .74-.68l-6.32-6.92a.75.75 0 0 0-1.1 0L3.13 9.16Z\"></path></svg>";

    private const string MoveDownIcon = "<svg style=\"width: 16px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 20 20\" aria-hidden=\"true\"><path d=\"M16.87 10.84a.5.5 0 1 0-.74-.68l-5.63 6.17V2.5a.5.5 0 0 0-1 0v13.83l-5.63-6.17a.5.5 0 0 0-.74.68l6.31 6.91a.75.75 0 0 0 1.11 0l6.32-6.91Z\"></path></svg>";

    private const string RemoveIcon = "<svg style=\"width: 16px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 20 20\" aria-hidden=\"true\"><path d=\"M8.5 4h3a1.5 1.5 0 0 0-3 0Zm-1 0a2.5 2.5 0 0 1 5 0h5a.5.5 0 0 1 0 1h-1.05l-1.2 10.34A3 3 0 0 1 12.27 18H7.73a3 3 0 0 1-2.98-2.66L3.55 5H2.5a.5.5 0 0 1 0-1h5ZM5.74 15.23A2 2 0 0 0 7.73 17h4.54a2 2 0 0 0 1.99-1.77L15.44 5H4.56l1.18 10.23ZM8.5 7.5c.28 0 .5.22.5.5v6a.5.5 0 0 1-1 0V8c0-.28.22-.5.5-.5ZM12 8a.5.5 0 0 0-1 0v6a.5.5 0 0 0 1 0V8Z\"></path></svg>";

    private const string AddIcon = "<svg style=\"width: 16px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 16 16\" aria-hidden=\"true\"><path d=\"M2 4.5A2.5 2.5 0 0 1 4.5 2h7A2.5 2.5 0 0 1 14 4.5v7a2.5 2.5 0 0 1-2.5 2.5h-7A2.5 2.5 0 0 1 2 11.5v-7ZM4.5 3C3.67 3 3 3.67 3 4.5v7c0 .83.67 1.5 1.5 1.5h7c.83 0 1.5-.67 1.5-1.5v-7c0-.83-.67-1.5-1.5-1.5h-7ZM8 4.5c.28 0 .5.22.5.5v2.5H11a.5.5 0 0 1 0 1H8.5V11a.5.5 0 0 1-1 0V8.5H5a.5.5 0 0 1 0-1h2.5V5c0-.28.22-.5.5-.5Z\"></path></svg>";

    /// <summary>
    /// This id is set once per component instance and is written as the add-content button's id on
    /// every design-mode render.
    /// </summary>
    private string NewMenuButtonId;

    private NewContentMenuContext MenuContext;

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    [CascadingParameter]
    public RenderState RenderState { get; set; }

    [Parameter]
    public Section Section { get; set; }

    [Parameter]
    public RenderFragment<NewContentMenuContext> NewContentMenu { get; set; }

    /// <summary>
    /// This runs before the first render, and RenderState must already be cascaded here because
    /// NextId is called on it.
    /// </summary>
    protected override void OnInitialized()
    {
        // Made in preview too: the section keeps it when the designer switches back to design.
        NewMenuButtonId = RenderState.NextId();
        // The context is built with the Section value present at initialisation, and
        // BuildRenderTree reassigns its Section before each use.
        MenuContext = new NewContentMenuContext(Section, NewMenuButtonId);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        // Content blocks and the remove and add buttons stop click propagation, so clicking them
        // does not also select the section. The move buttons do not stop propagation, so their
        // clicks also reach this handler.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.Select(Section)));
        builder.AddAttribute(2, "class", GetSectionClass());
        builder.AddAttribute(3, "style", GetSectionStyle());
        // A fluid section draws its background directly inside the section element. A non-fluid
        // section draws it inside the inner container instead (see below).
        if (Section.IsFluid())
        {
            builder.OpenComponent<BackgroundRenderer>(4);
            builder.AddComponentParameter(5, "Background", Section.Background);
            builder.CloseComponent();
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", GetSectionInnerClass());
        builder.AddAttribute(8, "style", GetSectionInnerStyle());
        builder.AddAttribute(9, "data-design", RenderState.GetDataDesign(Section));
        if (!Section.IsFluid())
        {
            builder.OpenComponent<BackgroundRenderer>(10);
            builder.AddComponentParameter(11, "Background", Section.Background);
            builder.CloseComponent();
        }

        // Design mode adds a toolbar with move-up, move-down and remove buttons for the section
        // itself.
        if (RenderState.DesignMode)
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "design-toolbar-wraper");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "design-toolbar");
            // The first section gets no move-up button, and the last section gets no move-down
            // button, so a single section shows only the remove button.
            if (!Section.IsFirst())
            {
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.MoveUp(Section)));
                builder.AddContent(18, new MarkupString(MoveUpIcon));
                builder.CloseElement();
            }
            if (!Section.IsLast())
            {
                builder.OpenElement(19, "button");
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.MoveDown(Section)));
                builder.AddContent(21, new MarkupString(MoveDownIcon));
                builder.CloseElement();
            }
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.RemoveComponent(Section)));
            builder.AddEventStopPropagationAttribute(65, "onclick", true);
            builder.AddContent(24, new MarkupString(RemoveIcon));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // An empty section renders no content grid, but in design mode it still shows the
        // add-content button below.
        if (Section.Contents.Count > 0)
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "section-content-grid");
            foreach (var content in Section.Contents)
            {
                // A content block with no back-reference is given this section. An existing
                // reference is left unchanged.
                if (content.Section is null)
                {
                    content.Section = Section;
                }

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", GetContentClass(content));
                builder.AddAttribute(29, "style", GetContentStyle(content));
                // Since C# 5, a foreach variable is fresh in each iteration, so each lambda
                // captures its own content block and not the last one in the list.
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.Select(content)));
                builder.AddEventStopPropagationAttribute(31, "onclick", true);
                builder.AddAttribute(32, "data-design", RenderState.GetDataDesign(content));
                if (RenderState.DesignMode)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "design-toolbar-wraper");
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "design-toolbar");
                    if (!content.IsFirst())
                    {
                        builder.OpenElement(37, "button");
                        builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.MoveUp(content)));
                        builder.AddContent(39, new MarkupString(MoveUpIcon));
                        builder.CloseElement();
                    }
                    if (!content.IsLast())
                    {
                        builder.OpenElement(40, "button");
                        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.MoveDown(content)));
                        builder.AddContent(42, new MarkupString(MoveDownIcon));
                        builder.CloseElement();
                    }
                    // Only content implementing IGrid gets an add button that forwards the block
                    // itself to RenderState.AddComponent.
                    if (content is IGrid)
                    {
                        builder.OpenElement(43, "button");
                        builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.AddComponent(content)));
                        builder.AddEventStopPropagationAttribute(45, "onclick", true);
                        builder.AddContent(46, new MarkupString(AddIcon));
                        builder.CloseElement();
                    }
                    builder.OpenElement(47, "button");
                    builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.RemoveComponent(content)));
                    builder.AddEventStopPropagationAttribute(49, "onclick", true);
                    builder.AddContent(50, new MarkupString(RemoveIcon));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // DynamicComponent creates the renderer type chosen for this content and passes it
                // the single "Content" parameter. An unmapped content type throws while rendering.
                builder.OpenComponent<DynamicComponent>(51);
                builder.AddComponentParameter(52, "Type", GetContentComponentType(content));
                builder.AddComponentParameter(53, "Parameters", (IDictionary<string, object>)GetContentComponentParameters(content));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (RenderState.DesignMode)
        {
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "relative flex justify-center");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "design-toolbar");
            builder.OpenElement(58, "button");
            builder.AddAttribute(59, "id", NewMenuButtonId);
            // The button toggles the shared menu context, and stopping propagation keeps the click
            // from also selecting the section.
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MenuContext.Toggle()));
            builder.AddEventStopPropagationAttribute(61, "onclick", true);
            builder.AddContent(62, new MarkupString(AddIcon));
            builder.AddMarkupContent(63, "\r\n                        添加内容\r\n                    ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Reassigning Section here keeps the context pointed at the current parameter even if
            // it changed after OnInitialized built the context.
            MenuContext.Section = Section;
            // When no NewContentMenu fragment is supplied, the null-conditional yields null and no
            // menu is rendered.
            builder.AddContent(64, NewContentMenu?.Invoke(MenuContext));
        }

        // These two calls close the inner container opened with sequence 6 and the section element
        // opened with sequence 0.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A fluid section puts the dark, alignment and height classes on the outer section. A card
    /// section gets only the dark class here, and its alignment and height go on the inner
    /// container.
    /// </summary>
    private string GetSectionClass()
    {
        string IsDarkBackground(Section section)
        {
            // Because && binds tighter than ||, the result is "dark" when the section background
            // is dark, or when it inherits and the page background is dark. Section.Background is
            // dereferenced, so it must not be null.
            return section.Background.IsDark() || section.Background.ThemeMode == BackgroundThemeMode.Inherit && Section.Page.Background.IsDark() ? "dark" : null;
        }
        if (Section.IsFluid())
        {
            // Example: a fluid section with a dark background, VerticalAlign Center and MinHeight
            // Md gets the classes "dark", "justify-center" and "min-h-120".
            return ClassBuilder.Create(IsDarkBackground(Section))
                .Append(Section.VerticalAlign switch { OneSiteAlign.Center => "justify-center", OneSiteAlign.End => "justify-end", _ => null })
                .Append(ToSectionHeightClass(Section.MinHeight))
                .ToString();
        }

        return IsDarkBackground(Section);
    }

    private string GetSectionStyle()
    {
        if (Section.IsFluid() && Section.Background is not null && Section.Background.Color is not null)
        {
            // A fluid section paints its colour on the outer element, and GetSectionInnerStyle
            // returns null for it, so the colour is applied once.
            return $"background-color:{Section.Background.Color.Value};";
        }
        return null;
    }

    private string GetSectionInnerClass()
    {
        var builder = ClassBuilder.Create("section-container");

        if (Section.IsFluid())
        {
            return builder
                .Append("section-fluid")
                .ToString();
        }
        else
        {
            builder.Append("section-card")
                .Append(Section.VerticalAlign switch { OneSiteAlign.Center => "justify-center", OneSiteAlign.End => "justify-end", _ => null });
            // Auto adds no height class. The switch below would also give null for Auto, because
            // Auto has no arm of its own.
            if (Section.MinHeight != OneSiteSize.Auto)
            {
                builder.Append(ToSectionHeightClass(Section.MinHeight));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Full gives a fixed full viewport height. The other sizes set only a minimum, so content can
    /// grow past it.
    /// </summary>
    private static string ToSectionHeightClass(OneSiteSize size)
    {
        return size switch
        {
            OneSiteSize.Full => "h-dvh",
            OneSiteSize.Xs => "min-h-60",
            OneSiteSize.Sm => "min-h-90",
            OneSiteSize.Md => "min-h-120",
            OneSiteSize.Lg => "min-h-150",
            OneSiteSize.Xl => "min-h-180",
            _ => null
        };
    }

    private string GetSectionInnerStyle()
    {
        // This mirrors GetSectionStyle: a card section colours its inner container, and a fluid
        // section or a missing colour gives no inner style.
        if (Section.IsFluid() || Section.Background?.Color is null)
        {
            return null;
        }

        return $"background-color:{Section.Background.Color.Value};";
    }

    /// <summary>
    /// ColSpan values match fractions of twelve columns: 3 gives 1/4, 4 gives 1/3, 6 gives 1/2, 8
    /// gives 2/3 and 9 gives 3/4. Any other value, such as 12, 0 or 5, falls back to full width.
    /// </summary>
    private string GetContentClass(SectionContent content)
    {
        var builder = ClassBuilder.Create("section-content");
        if (content.ColSpan == 3)
        {
            builder.Append("ones-col-span-1/4");
        }
        else if (content.ColSpan == 4)
        {
            builder.Append("ones-col-span-1/3");
        }
        else if (content.ColSpan == 6)
        {
            builder.Append("ones-col-span-1/2");
        }
        else if (content.ColSpan == 8)
        {
            builder.Append("ones-col-span-2/3");
        }
        else if (content.ColSpan == 9)
        {
            builder.Append("ones-col-span-3/4");
        }
        else
        {
            builder.Append("ones-col-span-full");
        }
        // A Start alignment, or any value other than Center or End, adds no class, so the default
        // alignment applies.
        if (content.HorizontalAlign == OneSiteAlign.Center)
        {
            builder.Append("h-center");
        }
        else if (content.HorizontalAlign == OneSiteAlign.End)
        {
            builder.Append("h-end");
        }
        if (content.VerticalAlign == OneSiteAlign.Center)
        {
            builder.Append("justify-center");
        }
        else if (content.VerticalAlign == OneSiteAlign.End)
        {
            builder.Append("justify-end");
        }

        return builder.ToString();
    }

    private string GetContentStyle(SectionContent content)
    {
        var builder = StyleBuilder.Create();
        // Example: RowSpan 2 appends grid-row with "span 2 / span 2". A RowSpan of 1 or less adds
        // nothing, so the builder returns its empty result.
        if (content.RowSpan > 1)
        {
            builder.Append("grid-row", $"span {content.RowSpan} / span {content.RowSpan}");
        }
        return builder.ToString();
    }

    private Type GetContentComponentType(SectionContent section)
    {
        // Type-pattern arms are tried in order, so a content type derived from a listed type maps
        // to the first arm it matches.
        return section switch
        {
            HeaderContent => typeof(HeaderContentRenderer),
            ContactsContent => typeof(ContactsContentRenderer),
            GridContent => typeof(GridContentRenderer),
            MediaContent => typeof(MediaContentRenderer),
            LogoCloudContent => typeof(LogoCloudContentRenderer),
            StatsContent => typeof(StatsContentRenderer),
            TextContent => typeof(TextContentRenderer),
            _ => throw new NotSupportedException($"No renderer found for section type {section.GetType().Name}")
        };
    }

    private Dictionary<string, object> GetContentComponentParameters(SectionContent content)
    {
        // A new dictionary is created on each render, and it carries only the content block under
        // the key "Content".
        return new Dictionary<string, object>
        {
            ["Content"] = content
        };
    }
}
