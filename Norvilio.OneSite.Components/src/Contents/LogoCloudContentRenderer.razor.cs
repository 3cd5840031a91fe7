/*
 * Renders a cloud of logos from Content.Items in one of two layouts, chosen by
 * RenderState.DesignMode. In design mode each logo sits in a wrapping row, selects itself on click
 * and carries a toolbar button that removes it. Otherwise the logos go into a wall whose track
 * holds the same group twice. Both layouts draw each image through BuildLogoImage, which picks a
 * default picture, a tenant resource URL or an external URL. RenderState must be cascaded before
 * initialization because it supplies the wall id, and Content must be set before rendering.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Contents;

public class LogoCloudContentRenderer : ComponentBase
{
    private const string DefaultImageMarkup = "<img src=\"_content/Norvilio.OneSite.Components/default-image.svg\" width=\"120\" height=\"60\" class=\"block select-none rounded object-cover\">";
    /// <summary>
    /// Swaps a failed image for the default picture, then clears onerror so that a failing default
    /// cannot fire the handler again.
    /// </summary>
    private const string ImageFallbackScript = "this.src='_content/Norvilio.OneSite.Components/default-image.svg'; this.onerror=null;";

    /// <summary>
    /// Element id for the wall, taken once from RenderState on initialization and kept across
    /// re-renders.
    /// </summary>
    private string _id;

    [CascadingParameter] public RenderState RenderState { get; set; }

    [Parameter] public LogoCloudContent? Content { get; set; }

    protected override void OnInitialized()
    {
        _id = RenderState.NextId();
    }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (RenderState.DesignMode)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "flex items-center justify-center gap-5 flex-wrap");
            foreach (var item in Content.Items)
            {
                { var _item = item; if (_item.Grid == null) _item.Grid = Content; }

                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "logo-item");
                __builder.AddAttribute(4, "data-design", RenderState.GetDataDesign(item));
                __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.Select(item)));
                // Keeps a click on the item from also reaching handlers on enclosing elements.
                __builder.AddEventStopPropagationAttribute(6, "onclick", true);

                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "design-toolbar-wraper");
                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "design-toolbar");
                __builder.OpenElement(11, "button");
                __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RenderState.RemoveComponent(item)));
                // Stops the remove click from bubbling to the item's own handler, which would
                // otherwise select the item being removed.
                __builder.AddEventStopPropagationAttribute(13, "onclick", true);
                __builder.AddContent(14, (MarkupString)"<svg style=\"width: 16px; fill: var(--color-text);\" focusable=\"false\" viewBox=\"0 0 20 20\" aria-hidden=\"true\"><path d=\"M8.5 4h3a1.5 1.5 0 0 0-3 0Zm-1 0a2.5 2.5 0 0 1 5 0h5a.5.5 0 0 1 0 1h-1.05l-1.2 10.34A3 3 0 0 1 12.27 18H7.73a3 3 0 0 1-2.98-2.66L3.55 5H2.5a.5.5 0 0 1 0-1h5ZM5.74 15.23A2 2 0 0 0 7.73 17h4.54a2 2 0 0 0 1.99-1.77L15.44 5H4.56l1.18 10.23ZM8.5 7.5c.28 0 .5.22.5.5v6a.5.5 0 0 1-1 0V8c0-.28.22-.5.5-.5ZM12 8a.5.5 0 0 0-1 0v6a.5.5 0 0 0 1 0V8Z\"></path></svg>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                BuildLogoImage(__builder, 15, item);

                __builder.CloseElement();
            }
            __builder.CloseElement();
            return;
        }

        __builder.OpenElement(16, "div");
        __builder.AddAttribute(17, "id", _id);
        __builder.AddAttribute(18, "class", "logo-wall");
        __builder.OpenElement(19, "div");
        __builder.AddAttribute(20, "class", "logo-track");

        __builder.OpenElement(21, "div");
        __builder.AddAttribute(22, "class", "logo-group");
        // The second group below repeats these same items, so the track holds two identical copies
        // of the logos.
        foreach (var item in Content.Items)
        {
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "logo-item");
            BuildLogoImage(__builder, 25, item);
            __builder.CloseElement();
        }
        __builder.CloseElement();

        __builder.AddMarkupContent(26, "\r\n            ");

        __builder.OpenElement(27, "div");
        __builder.AddAttribute(28, "class", "logo-group");
        foreach (var item in Content.Items)
        {
            { var _item = item; if (_item.Grid == null) _item.Grid = Content; }

            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "logo-item");
            BuildLogoImage(__builder, 31, item);
            __builder.CloseElement();
        }
        __builder.CloseElement();

        __builder.CloseElement();
        __builder.CloseElement();
    }

    private void BuildLogoImage(RenderTreeBuilder __builder, int sequence, LogoItem item)
    {
        // The region gives the sequence numbers inside it their own scope, so they cannot clash
        // with the caller's numbers. Each of the three branches uses distinct numbers, so the diff
        // treats their elements as different.
        __builder.OpenRegion(sequence);
        if (item.Link == null)
        {
            __builder.AddMarkupContent(0, DefaultImageMarkup);
        }
        else if (item.Link.Key != null)
        {
            // A Key means the image is a stored resource, resolved per tenant; otherwise the
            // external URL is used as is.
            __builder.OpenElement(1, "img");
            __builder.AddAttribute(2, "src", item.Link.GetResourceUrl(RenderState.TenantId));
            __builder.AddAttribute(3, "onerror", ImageFallbackScript);
            __builder.AddAttribute(4, "class", "object-contain block select-none");
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(5, "img");
            __builder.AddAttribute(6, "src", item.Link.ExternalUrl);
            __builder.AddAttribute(7, "onerror", ImageFallbackScript);
            __builder.AddAttribute(8, "class", "object-contain block select-none");
            __builder.CloseElement();
        }
        __builder.CloseRegion();
    }
}
