/*
 * Shows a media content block by passing its Media, AspectRatio and MediaSize to a MediaRenderer,
 * cast to the types that component's parameters expect; Size may be null. Content must be set
 * before rendering.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Contents;

public class MediaContentRenderer : ComponentBase
{
    [Parameter] public MediaContent? Content { get; set; }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MediaRenderer>(0);
        __builder.AddComponentParameter(1, "Media", (OneSiteMediaLink)Content.Media);
        __builder.AddComponentParameter(2, "AspectRatio", (OneSiteAspectRatio)Content.AspectRatio);
        __builder.AddComponentParameter(3, "Size", (OneSiteSize?)Content.MediaSize);
        __builder.CloseComponent();
    }
}
