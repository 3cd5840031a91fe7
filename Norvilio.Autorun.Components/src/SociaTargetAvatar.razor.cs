/*
 * Renders a social target as an optional round avatar followed by its display name, and opens the
 * target's profile URL on click when opening is allowed. The image size class and the URL are
 * computed once in OnInitialized and reused by BuildRenderTree and Click. Nothing renders while
 * Target is null.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components;

public class SociaTargetAvatar : ComponentBase
{
    [Inject]
    IStringLocalizer Localizer { get; set; }

    [Parameter]
    public ISocialTarget Target { get; set; }

    [Parameter]
    public bool ShowUsername { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public Size Size { get; set; }
    [Parameter]
    public bool AllowOpen { get; set; }
    [Parameter]
    public SocialPlatformId PlatformId { get; set; }

    /// <summary>
    /// Computed once in OnInitialized, so a later change to Size, AllowOpen, Target or PlatformId
    /// does not update either field.
    /// </summary>
    string ImgClass;
    string Url;

    protected override void OnInitialized()
    {
        if (AllowOpen)
        {
            // Url stays null when opening is not allowed, when Target is null, or when no profile
            // URL is returned. A null Url also drops the pointer and underline styling.
            Url = Target?.GetProfileUrl(PlatformId);
        }
        if (Size == Size.ExtraExtraSmall)
        {
            ImgClass = "w-4 h-4 min-w-4";
        }
        else if (Size == Size.ExtraSmall)
        {
            ImgClass = "w-5 h-5 min-w-5";
        }
        else if (Size == Size.Medium)
        {
            ImgClass = "w-8 h-8 min-w-8";
        }
        else if (Size == Size.Large)
        {
            ImgClass = "w-10 h-10 min-w-10";
        }
        else
        {
            // Any other size, such as Small, falls back to the 6-unit classes.
            ImgClass = "w-6 h-6 min-w-6";
        }
    }

    void Click()
    {
        // The click handler is always attached, so this check is what makes a click without a URL
        // do nothing. Any exception from opening the URL is caught and ignored.
        if (Url != null)
        {
            try
            {
                Lantern.Shell.Open(Url);
            }
            catch
            {

            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Target is null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex items-center gap-2 select-text " + (Url == null ? null : "cursor-pointer underline underline-offset-3"));
        builder.AddAttribute(2, "style", Style);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));

        if (Target.AvatarUrl != null)
        {
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "class", ImgClass + " rounded-full bg-gray-300");
            builder.AddAttribute(6, "crossorigin", "anonymous");
            builder.AddAttribute(7, "src", Target.AvatarUrl);
            // If the image fails to load it switches to the local fallback avatar. Clearing
            // onerror stops a repeat if the fallback also fails.
            builder.AddAttribute(8, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
            builder.CloseElement();
        }

        // Name and @username appear on separate lines only when requested and both exist.
        // Otherwise a single line shows Name, else Username, else Id.
        if (ShowUsername && Target.Name != null && Target.Username != null)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "text-sm");
            builder.AddContent(11, Target.Name);
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "text-sm text-muted");
            builder.AddContent(15, "@" + Target.Username);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "text-sm");
            builder.AddContent(18, Target.Name ?? Target.Username ?? Target.Id.ToString());
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
