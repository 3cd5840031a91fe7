/*
 * Renders a media link as a height-sized icon image, with a fallback to the bundled default image
 * at three levels. When there is no media at all, a fixed 120x60 placeholder is shown. When the
 * media has neither Key nor ExternalUrl, the default image is shown at icon size. Otherwise the
 * resolved URL is used, with an onerror handler that swaps in the default image if loading fails.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components;

public class IconRenderer : ComponentBase
{
    private const string DefaultImageUrl = "_content/Norvilio.OneSite.Components/default-image.svg";
    /// <summary>
    /// The handler clears onerror after swapping the source, so a failing default image cannot
    /// trigger it again and loop.
    /// </summary>
    private const string FallbackScript = "this.src='_content/Norvilio.OneSite.Components/default-image.svg'; this.onerror=null;";

    [CascadingParameter] public RenderState RenderState { get; set; } = null!;
    [Parameter] public OneSiteMediaLink? Media { get; set; }
    [Parameter] public OneSiteSize? Size { get; set; }
    [Parameter] public string? Class { get; set; }

    /// <summary>
    /// When Size is null, the ??= writes Md back into the Size parameter, so later renders also see
    /// Md. For example, Xs gives h-4, and Md or a missing size gives h-12.
    /// </summary>
    private string GetIconClass()
    {
        var b = ClassBuilder.Create(Class)
            .Append(((this.Size ??= OneSiteSize.Md) switch
            {
                OneSiteSize.Xs => "h-4",
                OneSiteSize.Sm => "h-8",
                OneSiteSize.Md => "h-12",
                OneSiteSize.Lg => "h-16",
                OneSiteSize.Xl => "h-20",
                _ => null!
            })!)
            ;

        return b.ToString();

    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Media == null)
        {
            builder.AddMarkupContent(0, "<img src=\"_content/Norvilio.OneSite.Components/default-image.svg\" width=\"120\" height=\"60\" class=\"block select-none rounded object-cover\">");
            return;
        }

        // These elements use their own sequence numbers so Blazor's diff can tell the fallback
        // image apart from the real one when the media changes.
        if (Media.Key == null && Media.ExternalUrl == null)
        {
            builder.OpenElement(1, "img");
            builder.AddAttribute(2, "src", DefaultImageUrl);
            builder.AddAttribute(3, "class", GetIconClass());
            builder.CloseElement();
            return;
        }

        // GetResourceUrl receives the cascaded TenantId, and at this point at least one of Key or
        // ExternalUrl is set.
        var url = Media.GetResourceUrl(RenderState.TenantId);
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "src", url);
        builder.AddAttribute(6, "onerror", FallbackScript);
        builder.AddAttribute(7, "class", GetIconClass());
        builder.CloseElement();
    }
}
