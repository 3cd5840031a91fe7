/*
 * Renders one blurred, aria-hidden "mask-layer" div holding an inner div tinted with the primary
 * colour at low opacity. The outer div takes the caller's Style, and the inner div takes a
 * clip-path style built by BackgroundGenerator.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Layers
{
    public class ColorLayerRenderder : ComponentBase
    {
        [Parameter]
        public string Style { get; set; }

        [Inject]
        private IStringLocalizer Localizer { get; set; }

        /// <summary>
        /// An instance field initializer runs once per component instance, so each instance keeps
        /// one clip-path string across all its re-renders.
        /// </summary>
        private string innerStyle1 = StyleBuilder.Create(BackgroundGenerator.ToRandomClipPathStyle(1.0 , 0, 0, 8, 10.0, 25.0, 0.5))
            .Append("background-color:var(--color-ones-primary);")
            .Append("width:100%;height:100%")
            .Append("opacity:.3;")
            .ToString();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mask-layer blur-3xl");
            builder.AddAttribute(2, "aria-hidden", "true");
            builder.AddAttribute(3, "style", Style);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", innerStyle1);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
