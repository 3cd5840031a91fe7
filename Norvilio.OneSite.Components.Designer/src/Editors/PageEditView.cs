/*
 * Edits page-wide settings: the title for the current language, the site logo, the maximum content
 * width, the primary color and the background color. The title and width are copied into local
 * fields in OnParametersSet, and the inputs bind to those copies. Their change handlers clean up
 * the input, then write it to both the field and the Page. The logo and primary color are assigned
 * straight to the Page. The background handler also derives a theme mode from the color. The
 * language used to read and write the title comes from the cascaded RenderState.
 */
using Norvilio.OneSite;
using Norvilio.OneSite.Components.Designer.Components;
using Norvilio.OneSite.Components.Designer.Components.Layout;
using Norvilio.OneSite.Components.Designer.Shared;
using Norvilio.OneSite.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using System.Linq.Expressions;

namespace Norvilio.OneSite.Components.Designer.Editors;

public class PageEditView : ComponentBase
{
    /// <summary>
    /// Title for the current language as shown in the text input; null when no title is set for it.
    /// </summary>
    string? Title;
    /// <summary>
    /// Width shown in the dropdown. It holds Md in place of Auto, because the dropdown lists no
    /// Auto option.
    /// </summary>
    OneSiteSize MaxWidth = OneSiteSize.Auto;
    [Parameter]
    public Page Page { get; set; } = null!;

    /// <summary>
    /// Must be cascaded: OnParametersSet and TitleChanged both read RenderState.Language without a
    /// null check.
    /// </summary>
    [CascadingParameter]
    public RenderState? RenderState { get; set; }

    /// <summary>
    /// Runs each time parameters are set, so a new Page or language reloads both fields. Auto is
    /// shown as Md, but Page.MaxWidth stays Auto until the user picks a width.
    /// </summary>
    protected override void OnParametersSet()
    {
        Title = Page.Title?.Get(RenderState!.Language);
        MaxWidth = Page.MaxWidth;
        if (MaxWidth == OneSiteSize.Auto)
            MaxWidth = OneSiteSize.Md;
    }

    /// <summary>
    /// Applies the same Auto-to-Md mapping before writing back, so this path never stores Auto on
    /// the Page.
    /// </summary>
    void MaxWidthChanged(OneSiteSize width)
    {
        MaxWidth = width;
        if (MaxWidth == OneSiteSize.Auto)
            MaxWidth = OneSiteSize.Md;
        Page.MaxWidth = MaxWidth;
    }

    /// <summary>
    /// Normalizes the input before storing it: "  Home " becomes "Home", and "" or "   " becomes
    /// null.
    /// </summary>
    void TitleChanged(string? value)
    {
        if (String.IsNullOrWhiteSpace(value))
            value = null;
        value = value?.Trim();
        Title = value;
        // Creates the title collection on the first edit when the page has none.
        Page.Title ??= [];
        // A cleared title is stored as a null entry under this language key; the key is not
        // removed.
        Page.Title[RenderState!.Language] = value;
    }

    /// <summary>
    /// A null color sets ThemeMode to Inherit. Otherwise IsDark picks ManualDark or ManualLight, so
    /// the theme mode follows the chosen color.
    /// </summary>
    void BackgroundColorChanged(TailwindColor value)
    {
        Page.Background.Color = value;
        Page.Background.ThemeMode = value == null ? BackgroundThemeMode.Inherit : value.IsDark() ? BackgroundThemeMode.ManualDark : BackgroundThemeMode.ManualLight;
    }

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "flex flex-col gap-4 w-full");
        __builder.OpenElement(2, "div");
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentTextInput>(3);
        __builder.AddComponentParameter(4, "Appearance", Microsoft.FluentUI.AspNetCore.Components.TextInputAppearance.FilledDarker);
        __builder.AddComponentParameter(5, "AutoComplete", "off");
        __builder.AddComponentParameter(6, "Class", "w-full");
        __builder.AddComponentParameter(7, "Label", "网站标题");
        __builder.AddComponentParameter(8, "Value", Title);
        // Passes the method group, so every keystroke result goes through TitleChanged's trimming
        // instead of being bound raw.
        __builder.AddComponentParameter(9, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, TitleChanged));
        __builder.CloseComponent();
        __builder.CloseElement();
__builder.AddMarkupContent(10, "\r\n\r\n    ");
        __builder.OpenElement(11, "div");
        __builder.OpenComponent<Norvilio.OneSite.Components.Designer.Shared.MediaSelect>(12);
        __builder.AddComponentParameter(13, "Label", "网站 Logo");
        // Limits the logo picker to image media.
        __builder.AddComponentParameter(14, "MediaType", Norvilio.ObjectStorage.OssMediaType.Image);
        __builder.AddComponentParameter(15, "Value", Page.Site.Logo);
        // The logo is stored on Page.Site rather than on the Page itself.
        __builder.AddComponentParameter(16, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Norvilio.OneSite.OneSiteMediaLink>(this, (Norvilio.OneSite.OneSiteMediaLink __value) => Page.Site.Logo = __value));
        __builder.CloseComponent();
        __builder.CloseElement();
__builder.AddMarkupContent(17, "\r\n\r\n    ");
        __builder.OpenElement(18, "div");
        __builder.OpenComponent<FluentSelect<OneSiteSize, OneSiteSize>>(19);
        __builder.AddComponentParameter(20, "Appearance", ListAppearance.FilledLighter);
        __builder.AddComponentParameter(21, "Width", "100%");
        __builder.AddComponentParameter(22, "Label", "页面内容最大宽度");
        // Bound to the local MaxWidth rather than Page.MaxWidth, so a stored Auto shows as Md.
        __builder.AddComponentParameter(23, "Value", MaxWidth);
        __builder.AddComponentParameter(24, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<OneSiteSize>(this, (OneSiteSize v) => MaxWidthChanged(v)));
        __builder.AddAttribute(25, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(26);
            __builder2.AddComponentParameter(27, "Value", OneSiteSize.Xs);
            __builder2.AddComponentParameter(28, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(29, "极窄");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(30, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(31);
            __builder2.AddComponentParameter(32, "Value", OneSiteSize.Sm);
            __builder2.AddComponentParameter(33, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(34, "窄");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(35, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(36);
            __builder2.AddComponentParameter(37, "Value", OneSiteSize.Md);
            __builder2.AddComponentParameter(38, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(39, "常规");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(40, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(41);
            __builder2.AddComponentParameter(42, "Value", OneSiteSize.Lg);
            __builder2.AddComponentParameter(43, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(44, "宽");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(45, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(46);
            __builder2.AddComponentParameter(47, "Value", OneSiteSize.Xl);
            __builder2.AddComponentParameter(48, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(49, "超宽");
            }));
            __builder2.CloseComponent();
__builder2.AddMarkupContent(50, "\r\n            ");
            __builder2.OpenComponent<FluentOption<OneSiteSize>>(51);
            __builder2.AddComponentParameter(52, "Value", OneSiteSize.Full);
            __builder2.AddComponentParameter(53, "ChildContent", (RenderFragment)((__builder3) => {
__builder3.AddMarkupContent(54, "全屏");
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
__builder.AddMarkupContent(55, "\r\n\r\n    ");
        __builder.OpenComponent<Norvilio.OneSite.Components.Designer.Shared.ColorPicker>(56);
        __builder.AddComponentParameter(57, "Label", "主题色");
        __builder.AddComponentParameter(58, "Value", Page.PrimaryColor);
        // Assigned directly, unlike the background color, so no theme mode is derived from it.
        __builder.AddComponentParameter(59, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Norvilio.OneSite.TailwindColor>(this, (Norvilio.OneSite.TailwindColor __value) => Page.PrimaryColor = __value));
        __builder.CloseComponent();
__builder.AddMarkupContent(60, "\r\n    ");
        __builder.OpenComponent<Norvilio.OneSite.Components.Designer.Shared.ColorPicker>(61);
        __builder.AddComponentParameter(62, "Label", "背景色");
        __builder.AddComponentParameter(63, "Value", Page.Background.Color);
        // Routed through BackgroundColorChanged so that Background.ThemeMode is updated together
        // with the color.
        __builder.AddComponentParameter(64, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Norvilio.OneSite.TailwindColor>(this, BackgroundColorChanged));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

}
