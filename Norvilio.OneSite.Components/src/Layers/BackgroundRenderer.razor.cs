/*
 * Renders a section background as render-tree output: one decorative layer component for each
 * recognised overlay, then an optional media layer. An overlay whose type equals the blob
 * overlay's type becomes a ColorLayerRenderder, and one matching the grid overlay becomes a
 * GridLayerRenderder. Any other overlay type renders nothing. Media goes inside a "mask-layer" div
 * as a video or an image, with its URL resolved for the tenant id taken from the cascaded
 * RenderState.
 */
using Norvilio.ObjectStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Layers;

public class BackgroundRenderer : ComponentBase
{
    [Parameter]
    public Background Background { get; set; }

    [CascadingParameter]
    public RenderState RenderState { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null Background, or one without overlays, skips this loop but still reaches the media
        // check below.
        if (Background?.OverlayLayers is not null)
        {
            foreach (var overlay in Background.OverlayLayers)
            {
                if (overlay.Type == BackgroundOverlay.BlobOverlay.Type)
                {
                    // Overlays are rendered in list order, so a later overlay sits above an
                    // earlier one when their positions overlap.
                    builder.OpenComponent<ColorLayerRenderder>(0);
                    builder.CloseComponent();
                }
                else if (overlay.Type == BackgroundOverlay.GridOverlay.Type)
                {
                    builder.OpenComponent<GridLayerRenderder>(1);
                    builder.CloseComponent();
                }
            }
        }

        if (Background?.Media is not null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mask-layer");
            // Only Video takes this branch; every other media type is rendered as an img.
            if (Background.Media.MediaType == OssMediaType.Video)
            {
                builder.OpenElement(4, "video");
                // RenderState must be cascaded by an ancestor, because TenantId is read from it
                // without a null check.
                builder.AddAttribute(5, "src", Background.Media.GetResourceUrl(RenderState.TenantId));
                builder.AddAttribute(6, "class", "w-full h-full object-cover object-center pointer-events-none");
                // This overload adds a valueless boolean attribute, and browsers generally allow
                // autoplay only for muted video, which matters with the autoplay attribute below.
                builder.AddAttribute(7, "muted");
                builder.AddAttribute(8, "controlslist", "nodownload nofullscreen noremoteplayback");
                builder.AddAttribute(9, "disablepictureinpicture");
                builder.AddAttribute(10, "playsinline");
                builder.AddAttribute(11, "loop");
                builder.AddAttribute(12, "autoplay");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(13, "img");
                builder.AddAttribute(14, "src", Background.Media.GetResourceUrl(RenderState.TenantId));
                builder.AddAttribute(15, "class", "w-full h-full object-cover object-center pointer-events-none");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
