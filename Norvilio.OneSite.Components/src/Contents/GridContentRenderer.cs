/*
 * Renders a grid content block either as a horizontally scrolling gallery or as a column grid,
 * chosen by Content.GridType on each render. OnInitialized takes one element id from the cascaded
 * RenderState. OnParametersSet caches the item class and image type, which BuildRenderTree then
 * reads for each item. In the column grid, items are shown in RenderState.Language, clicking one
 * selects it through RenderState, and while DesignMode is on each item also gets a delete button.
 * Outside design mode the gallery also gets an inline module script that attaches a horizontal
 * scroller to the element carrying that id.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Linq;

namespace Norvilio.OneSite.Components.Contents;

public class GridContentRenderer : ComponentBase
{
    [CascadingParameter]
    public RenderState RenderState { get; set; }

    [Parameter]
    public GridContent Content { get; set; }

    /// <summary>
    /// Taken once per component instance, so the gallery container id and the id written into the
    /// scroll script stay the same across re-renders.
    /// </summary>
    string _id;
    string _gridItemClass;
    GridItemImageType _imageType;
    GridType? _gridType;
    bool _initScroll = false;

    /// <summary>
    /// Runs once, before the first OnParametersSet, so _id exists before any render; RenderState
    /// must already be cascaded here, since calling NextId on null throws.
    /// </summary>
    protected override void OnInitialized()
    {
        _id = RenderState.NextId();
    }

    /// <summary>
    /// Recomputed on every parameter update so a changed style, background or image type takes
    /// effect; BuildRenderTree reads these cached values instead of Content for the item class and
    /// the icon-or-media choice.
    /// </summary>
    protected override void OnParametersSet()
    {
        _gridItemClass = GetGridItemClass();
        _imageType = Content.ImageType;
    }

    /// <summary>
    /// Example: GridColumns of 3 gives "ones-grid ones-grid-cols-3"; the count is inserted as is,
    /// with no range check.
    /// </summary>
    string GetGridClass() => $"ones-grid ones-grid-cols-{Content.GridColumns}";
    /// <summary>
    /// Starts from grid-item and adds card only for the card item style, then dark only when that
    /// background reports IsDark; a null ItemBackground counts as not dark because the comparison
    /// with true fails.
    /// </summary>
    string GetGridItemClass()
    {
        ClassBuilder cb = ClassBuilder.Create("grid-item");
        if (Content.ItemStyle == GridItemStyles.Card)
        {
            cb.Append("card");
            if (Content.ItemBackground?.IsDark() == true)
            {
                cb.Append("dark");
            }
        }
        return cb.ToString();
    }

    [Inject]
    IJSRuntime Js { get; set; }

    [Inject]
    IStringLocalizer Localizer { get; set; }

    string GetIconClass()
    {
        ClassBuilder cb = ClassBuilder.Create("mb-6");
        cb.Append(Content.ImageSize switch
        {
            OneSiteSize.Xs => "h-4",
            OneSiteSize.Sm => "h-8",
            OneSiteSize.Md => "h-12",
            OneSiteSize.Lg => "h-16",
            OneSiteSize.Xl => "h-20",
            _ => null
        });
        return cb.ToString();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Gallery mode: one outer container carrying _id holds a non-wrapping flex row of fixed
        // 300px articles; these items get no click handler, design toolbar or background style,
        // unlike the grid branch.
        if (Content.GridType == GridType.Gallery)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", _id);
            builder.AddAttribute(2, "class", "flex horizontal-scroll-container fullwidth-overflow");
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "scroll-content flex gap-8 flex-nowrap");
                {
                    // Sequence numbers stay fixed literals inside the loop because Blazor's diff
                    // matches frames by them; each iteration reuses 5 through 25.
                    foreach (GridItem item in Content.Items)
                    {
                        GridItem gridItem = item;
                        // Items without a parent reference are pointed back at this Content during
                        // render, which changes the model; items that already have a Grid keep it.
                        if (gridItem.Grid == null)
                        {
                            gridItem.Grid = Content;
                        }
                        builder.OpenElement(5, "article");
                        builder.AddAttribute(6, "class", $"min-w-[300px] w-[300px] {_gridItemClass} grid-item");
                        builder.OpenElement(7, "figure");
                        if (Content.ItemStyle == GridItemStyles.Card)
                        {
                            // The card outline is an overlay with pointer-events-none, so it never
                            // takes clicks meant for the item beneath it.
                            builder.AddMarkupContent(8, "<div class=\"pointer-events-none absolute inset-px rounded-xl shadow-sm outline-1 outline-black/5 dark:outline-white/15\"></div>");
                        }
                        if (gridItem.Media != null)
                        {
                            // The Icon image type renders the media through IconRenderer, sized by
                            // ImageSize; every other type uses MediaRenderer with the grid's
                            // aspect ratio.
                            if (_imageType == GridItemImageType.Icon)
                            {
                                builder.OpenComponent<IconRenderer>(9);
                                builder.AddComponentParameter(10, "Class", "mb-8");
                                builder.AddComponentParameter(11, "Media", gridItem.Media);
                                builder.AddComponentParameter(12, "Size", Content.ImageSize);
                                builder.CloseComponent();
                            }
                            else
                            {
                                builder.OpenComponent<MediaRenderer>(13);
                                builder.AddComponentParameter(14, "Class", "mb-5");
                                builder.AddComponentParameter(15, "Media", gridItem.Media);
                                builder.AddComponentParameter(16, "AspectRatio", Content.AspectRatio);
                                builder.CloseComponent();
                            }
                        }
                        if (gridItem.Title != null)
                        {
                            builder.OpenElement(17, "figcaption");
                            builder.AddAttribute(18, "class", "title");
                            // Here the text comes from a cast to string, not from the per-language
                            // indexer that the grid branch uses.
                            builder.AddContent(19, (string)gridItem.Title);
                            builder.CloseElement();
                        }
                        if (gridItem.Subtitle != null)
                        {
                            builder.OpenElement(20, "p");
                            builder.AddAttribute(21, "class", "subtitle");
                            builder.AddContent(22, (string)gridItem.Subtitle);
                            builder.CloseElement();
                        }
                        if (gridItem.Description != null)
                        {
                            builder.OpenElement(23, "p");
                            builder.AddAttribute(24, "class", "desc");
                            builder.AddContent(25, (string)gridItem.Description);
                            builder.CloseElement();
                        }
                        // Closes the figure, then the article.
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            // Computed once for all items: only card-styled grids whose background has a color get
            // an inline style, "background-color:" followed by Color.Value; otherwise it is null
            // and Blazor leaves the style attribute off the overlay div.
            string backgroundStyle = (Content.ItemStyle == GridItemStyles.Card && Content.ItemBackground?.Color != null) ? $"background-color:{Content.ItemBackground.Color.Value}" : null;
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", GetGridClass());
            // This branch uses sequence numbers 26 to 62, apart from the gallery's 0 to 25, so the
            // two layouts never share frame numbers when GridType changes.
            foreach (GridItem item2 in Content.Items)
            {
                GridItem gridItem2 = item2;
                if (gridItem2.Grid == null)
                {
                    gridItem2.Grid = Content;
                }
                builder.OpenElement(28, "article");
                builder.AddAttribute(29, "class", _gridItemClass);
                builder.AddAttribute(30, "data-design", RenderState.GetDataDesign(item2));
                // item2 is a new variable on each iteration, so each closure selects its own item;
                // stopping propagation on the next line keeps the click from also reaching
                // handlers on enclosing elements.
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    RenderState.Select(item2);
                }));
                builder.AddEventStopPropagationAttribute(32, "onclick", true);
                if (Content.ItemStyle == GridItemStyles.Card)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "pointer-events-none bg-white absolute inset-px rounded-xl shadow-sm outline-1 outline-black/5 dark:outline-white/15");
                    builder.AddAttribute(35, "style", backgroundStyle);
                    builder.CloseElement();
                }
                // In design mode each item gets a toolbar whose button removes this item through
                // RenderState; that click also stops propagation, so it never reaches the
                // article's handler and never selects the item it removes.
                if (RenderState.DesignMode)
                {
                    builder.OpenElement(36, "div");
                    builder.AddAttribute(37, "class", "design-toolbar-wraper");
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "design-toolbar");
                    builder.OpenElement(40, "button");
                    builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        RenderState.RemoveComponent(item2);
                    }));
                    builder.AddEventStopPropagationAttribute(42, "onclick", true);
                    builder.AddMarkupContent(43, "<svg style=\"width: 16px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 20 20\" aria-hidden=\"true\"><path d=\"M8.5 4h3a1.5 1.5 0 0 0-3 0Zm-1 0a2.5 2.5 0 0 1 5 0h5a.5.5 0 0 1 0 1h-1.05l-1.2 10.34A3 3 0 0 1 12.27 18H7.73a3 3 0 0 1-2.98-2.66L3.55 5H2.5a.5.5 0 0 1 0-1h5ZM5.74 15.23A2 2 0 0 0 7.73 17h4.54a2 2 0 0 0 1.99-1.77L15.44 5H4.56l1.18 10.23ZM8.5 7.5c.28 0 .5.22.5.5v6a.5.5 0 0 1-1 0V8c0-.28.22-.5.5-.5ZM12 8a.5.5 0 0 0-1 0v6a.5.5 0 0 0 1 0V8Z\"></path></svg>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.OpenElement(44, "figure");
                builder.AddAttribute(45, "class", "relative");
                if (gridItem2.Media != null)
                {
                    if (_imageType == GridItemImageType.Icon)
                    {
                        builder.OpenComponent<IconRenderer>(46);
                        builder.AddComponentParameter(47, "Class", "mb-8");
                        builder.AddComponentParameter(48, "Media", gridItem2.Media);
                        builder.AddComponentParameter(49, "Size", Content.ImageSize);
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<MediaRenderer>(50);
                        builder.AddComponentParameter(51, "Class", "mb-5");
                        builder.AddComponentParameter(52, "Media", gridItem2.Media);
                        builder.AddComponentParameter(53, "AspectRatio", Content.AspectRatio);
                        builder.CloseComponent();
                    }
                }
                // A null text object, or a null entry for the current language, gives null and the
                // element is skipped; an empty string is still rendered.
                string title = gridItem2.Title?[RenderState.Language];
                string subtitle = gridItem2.Subtitle?[RenderState.Language];
                string desc = gridItem2.Description?[RenderState.Language];
                if (title != null)
                {
                    builder.OpenElement(54, "figcaption");
                    builder.AddAttribute(55, "class", "title");
                    builder.AddContent(56, title);
                    builder.CloseElement();
                }
                if (subtitle != null)
                {
                    builder.OpenElement(57, "p");
                    builder.AddAttribute(58, "class", "subtitle");
                    builder.AddContent(59, subtitle);
                    builder.CloseElement();
                }
                if (desc != null)
                {
                    builder.OpenElement(60, "p");
                    builder.AddAttribute(61, "class", "desc");
                    builder.AddContent(62, desc);
                    builder.CloseElement();
                }
                // Closes the figure, then the article.
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // Checked after either branch but true only for a gallery outside design mode, so the
        // editor never loads the scroller.
        if (!RenderState.DesignMode && Content.GridType == GridType.Gallery)
        {
            builder.OpenElement(63, "script");
            builder.AddAttribute(64, "type", "module");
            // The code waits for DOMContentLoaded, so it runs only if that event has not fired yet
            // when the script is parsed. It imports the scroller module and binds it to the
            // container id written by the next AddContent. It then stores the instance in
            // window.scrollInstances, and any failure is caught and logged to the console.
            builder.AddMarkupContent(65, "\r\n        document.addEventListener('DOMContentLoaded', async () => {\r\n            try {\r\n                const { default: HorizontalScroll } = await import('/_content/Norvilio.OneSite.Components/horizontal-scroll.js');\r\n                const scrollInstance = new HorizontalScroll('");
            builder.AddContent(66, _id);
            builder.AddMarkupContent(67, "', { dragSpeed: 1.2, inertiaStrength: 15 });\r\n                scrollInstance.init();\r\n                window.scrollInstances = window.scrollInstances || [];\r\n                window.scrollInstances.push(scrollInstance);\r\n            } catch (error) {\r\n                console.error('横向滚动组件初始化失败：', error);\r\n            }\r\n        });\r\n    ");
            builder.CloseElement();
        }
    }
}
