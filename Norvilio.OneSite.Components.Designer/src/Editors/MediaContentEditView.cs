/*
 * Edits a MediaContent in place: it lays out a two-column grid holding the shared layout editor, a
 * divider, a media picker, a size dropdown and an aspect-ratio picker. Each picker receives its
 * current value from Content and gets back a ValueChanged callback that assigns the new value
 * straight to the same property. No copy is kept, so edits land on the object the parent passed in
 * as soon as they are made. The layout editor is given that same Content instance, so both editors
 * work on one object.
 */
using Norvilio.OneSite;
using Norvilio.OneSite.Contents;
using Norvilio.OneSite.Components.Designer.Components;
using Norvilio.OneSite.Components.Designer.Components.Layout;
using Norvilio.OneSite.Components.Designer.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using System.Linq.Expressions;

namespace Norvilio.OneSite.Components.Designer.Editors;

public class MediaContentEditView : StateComponentBase
{
    /// <summary>
    /// The instance being edited. BuildRenderTree reads Content.Media, MediaSize and AspectRatio
    /// with no null check, so the parent must set this before the first render.
    /// </summary>
    [Parameter]
    public MediaContent? Content { get; set; }

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are tied to fixed positions so the renderer can diff one render against the
    /// next; keep each number unique and constant when you add or move elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Two-column grid: children marked col-span-2 fill a whole row, and the last two plain
        // divs sit side by side as one row of two cells.
        __builder.AddAttribute(1, "class", "grid grid-cols-2 gap-y-4 gap-x-3");
        __builder.OpenComponent<ContentLayoutEditView>(2);
        // The layout editor gets the same Content reference, so its changes and the media settings
        // below land on one object.
        __builder.AddComponentParameter(3, "Content", Content);
        __builder.AddComponentParameter(4, "Class", "col-span-2");
        __builder.CloseComponent();
// Full-width horizontal rule that separates the layout settings from the media settings.
__builder.AddMarkupContent(5, "\r\n\r\n    <div class=\"col-span-2 border-t-1 border-gray-200 w-full my-3\"></div>\r\n\r\n    ");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "col-span-2");
        __builder.OpenComponent<Norvilio.OneSite.Components.Designer.Shared.MediaSelect>(8);
        __builder.AddComponentParameter(9, "Label", "设置图片或视频");
        __builder.AddComponentParameter(10, "Value", Content.Media);
        // The callback is created with this component as receiver and writes the picked link
        // straight into Content.Media.
        __builder.AddComponentParameter(11, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Norvilio.OneSite.OneSiteMediaLink>(this, (Norvilio.OneSite.OneSiteMediaLink __value) => Content.Media = __value));
        __builder.CloseComponent();
        __builder.CloseElement();
__builder.AddMarkupContent(12, "\r\n    ");
        __builder.OpenElement(13, "div");
        // TOption and TValue are both OneSiteSize, so each option's Value binds directly to
        // MediaSize without conversion.
        __builder.OpenComponent<FluentSelect<OneSiteSize, OneSiteSize>>(14);
        __builder.AddComponentParameter(15, "Appearance", ListAppearance.FilledLighter);
        __builder.AddComponentParameter(16, "Width", "100%");
        __builder.AddComponentParameter(17, "Label", "图片最大宽度");
        __builder.AddComponentParameter(18, "Value", Content.MediaSize);
        __builder.AddComponentParameter(19, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<OneSiteSize>(this, (OneSiteSize v) => Content.MediaSize = v));
        // This list offers OneSiteSize.Auto as a choice, so Auto can be stored in
        // Content.MediaSize, unlike the page width dropdown.
        __builder.AddAttribute(20, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(21);
            __builder2.AddComponentParameter(22, "Value", OneSiteSize.Auto);
            __builder2.AddComponentParameter(23, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(24, "自动");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(25, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(26);
            __builder2.AddComponentParameter(27, "Value", OneSiteSize.Xs);
            __builder2.AddComponentParameter(28, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(29, "加小");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(30, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(31);
            __builder2.AddComponentParameter(32, "Value", OneSiteSize.Sm);
            __builder2.AddComponentParameter(33, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(34, "小");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(35, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(36);
            __builder2.AddComponentParameter(37, "Value", OneSiteSize.Md);
            __builder2.AddComponentParameter(38, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(39, "中");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(40, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(41);
            __builder2.AddComponentParameter(42, "Value", OneSiteSize.Lg);
            __builder2.AddComponentParameter(43, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(44, "大");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(45, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(46);
            __builder2.AddComponentParameter(47, "Value", OneSiteSize.Xl);
            __builder2.AddComponentParameter(48, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(49, "加大");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(50, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(51);
            __builder2.AddComponentParameter(52, "Value", OneSiteSize.Full);
            __builder2.AddComponentParameter(53, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(54, "填满空间");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
__builder.AddMarkupContent(55, "\r\n    ");
        __builder.OpenElement(56, "div");
        // Occupies the second grid cell, next to the size dropdown in the same row.
        __builder.OpenComponent<Norvilio.OneSite.Components.Designer.Shared.AspectRatioSelect>(57);
        __builder.AddComponentParameter(58, "Class", "w-full");
        __builder.AddComponentParameter(59, "Label", "图片比例");
        __builder.AddComponentParameter(60, "Value", Content.AspectRatio);
        // Writes the chosen ratio straight into Content.AspectRatio; nothing else is updated.
        __builder.AddComponentParameter(61, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Norvilio.OneSite.OneSiteAspectRatio>(this, (Norvilio.OneSite.OneSiteAspectRatio __value) => Content.AspectRatio = __value));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
    }

}
