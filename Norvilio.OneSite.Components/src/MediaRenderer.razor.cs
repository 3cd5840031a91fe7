/*
 * Renders a media link as a rounded image or video inside a relative wrapper, with an overlay ring
 * drawn on top. The element's shape comes from the aspect-ratio parameter, and its maximum width
 * comes from the optional Size. Media that is missing or has neither Key nor ExternalUrl shows the
 * bundled default image. Otherwise the URL is resolved with the cascaded tenant id, and the
 * element type is chosen from the media type.
 */
using Norvilio.ObjectStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components;

public class MediaRenderer : ComponentBase
{
    private const string DefaultImageUrl = "_content/Norvilio.OneSite.Components/default-image.svg";
    private const string FallbackScript = "this.src='_content/Norvilio.OneSite.Components/default-image.svg'; this.onerror=null;";

    [CascadingParameter] public RenderState RenderState { get; set; } = null!;
    [Parameter] public OneSiteMediaLink? Media { get; set; }
    [Parameter] public OneSiteSize? Size { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public OneSiteAspectRatio AspectRatio { get; set; }

    /// <summary>
    /// The class list starts with "relative" so the absolutely positioned overlay ring sits inside
    /// the wrapper. When Size is null, no max-width class is added. Auto gives max-w-fit, and Xs
    /// through Xl step from max-w-xl up to max-w-5xl.
    /// </summary>
    private string GetContentClass()
    {
        var b = ClassBuilder.Create("relative")
            .Append(this.Class);

        if (this.Size.HasValue)
        {
            b.Append((this.Size.Value switch
            {
                OneSiteSize.Auto => "max-w-fit",
                OneSiteSize.Xs => "max-w-xl",
                OneSiteSize.Sm => "max-w-2xl",
                OneSiteSize.Md => "max-w-3xl",
                OneSiteSize.Lg => "max-w-4xl",
                OneSiteSize.Xl => "max-w-5xl",
                _ => null
            })!);
        }

        return b.ToString();
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The aspect style is computed once and applied to whichever element is rendered, so the
        // placeholder keeps the same shape as the real media.
        var aspectStyle = AspectRatio.ToStyle();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", GetContentClass());
        // The ring overlay uses pointer-events-none so clicks pass through it to the image or the
        // video controls beneath.
        builder.AddMarkupContent(2, "<div class=\"absolute inset-ring-1 inset-0 rounded-2xl inset-ring-gray-900/10 pointer-events-none\"></div>");

        // A null Media and an empty link both lead to the same placeholder. Each branch uses its
        // own range of sequence numbers so Blazor's diff does not reuse an element across
        // branches.
        if (Media == null || (Media.Key == null && Media.ExternalUrl == null))
        {
            builder.OpenElement(3, "img");
            builder.AddAttribute(4, "src", DefaultImageUrl);
            builder.AddAttribute(5, "class", "rounded-2xl object-cover block select-none");
            builder.AddAttribute(6, "style", aspectStyle);
            builder.CloseElement();
        }
        else
        {
            var url = Media.GetResourceUrl(RenderState.TenantId);
            // Only Video gets a video element, and every other media type renders as an image. The
            // video uses object-contain so the whole frame stays visible, while the image uses
            // object-cover to fill the box.
            if (Media.MediaType == OssMediaType.Video)
            {
                builder.OpenElement(7, "video");
                builder.AddAttribute(8, "src", url);
                builder.AddAttribute(9, "onerror", FallbackScript);
                builder.AddAttribute(10, "class", "rounded-2xl object-contain block select-none w-full h-full");
                builder.AddAttribute(11, "style", aspectStyle);
                // The controls attribute is added with no value, so it renders as a bare boolean
                // attribute. The controlslist value asks the browser to hide its download option.
                builder.AddAttribute(12, "controls");
                builder.AddAttribute(13, "controlslist", "nodownload");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(14, "img");
                builder.AddAttribute(15, "src", url);
                builder.AddAttribute(16, "onerror", FallbackScript);
                builder.AddAttribute(17, "class", "rounded-2xl object-cover block select-none w-full h-full");
                builder.AddAttribute(18, "style", aspectStyle);
                builder.CloseElement();
            }
        }

        // This closes the outer wrapper div opened at sequence 0.
        builder.CloseElement();
    }
}
