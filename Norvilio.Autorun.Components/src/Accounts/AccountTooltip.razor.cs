/*
 * Renders a hover tooltip for one matrix account: a header with avatar, display name, a
 * login-status icon and remark name, then a row of chips for weight level, tags and creation time,
 * then a row of buttons. The whole card is built by hand in BuildRenderTree and passed as the
 * ChildContent of a FluentTooltip bound to the Anchor element. The buttons call the private
 * handlers: Detail navigates to the account page, and Open asks the account to open its browser
 * window. Both buttons stop click propagation.
 */
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Accounts;

public class AccountTooltip:StateComponentBase
{
    /// <summary>
    /// Marked as required for the editor, yet BuildRenderTree still checks it for null and renders
    /// nothing in that case.
    /// </summary>
    [Parameter,EditorRequired]public required MatrixAccount Account { get; set; }

    /// <summary>
    /// Passed straight to the tooltip's Anchor parameter, so it must match the id of the element
    /// the tooltip attaches to.
    /// </summary>
    [Parameter] public string? Anchor { get; set; }

    /// <summary>
    /// Returns the account's task so the EventCallback awaits the window opening before the
    /// component re-renders.
    /// </summary>
    private Task Open() => Account.OpenWindowAsync();


    /// <summary>
    /// Builds the route from the account Id, so Id 42 gives "/account/42"; the Id goes into the
    /// path in its plain string form.
    /// </summary>
    private void Detail() => Navigation.NavigateTo($"/account/{Account.Id}");

    [Inject] private Microsoft.FluentUI.AspNetCore.Components.IDialogService DialogService { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private AuthState Auth { get; set; } = null!;
    [Inject] private MatrixState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Sequence numbers are fixed literals per source position, as Blazor diffing expects; the tag
    /// loop reuses 48 to 50 on every pass, and any new element needs its own fresh literal, not a
    /// computed one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // With no account bound, nothing is rendered, not even the tooltip shell.
        if (Account == null) return;

        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentTooltip>(0);
        __builder.AddComponentParameter(1, "Anchor", Anchor);
        __builder.AddComponentParameter(2, "Delay", 200);
        __builder.AddComponentParameter(3, "Style", "width:360px;max-width:360px");
        __builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(5, "div");
            content.AddAttribute(6, "class", "flex flex-col px-2 pt-4 pb-2 text-left w-full");

            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "flex flex-col gap-3 w-full");

            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "flex flex-row w-full text-left items-start gap-4");

            content.OpenComponent<Norvilio.Components.AccountAvatar>(11);
            content.AddComponentParameter(12, "Url", Account.GetAvatarUrl());
            content.AddComponentParameter(13, "PlatformId", Account.Platform.Id);
            content.AddComponentParameter(14, "Size", Norvilio.Components.Size.Large);
            content.CloseComponent();

            content.OpenElement(16, "div");
            content.AddAttribute(17, "class", "flex w-full flex-col gap-1");

            content.OpenElement(18, "div");
            content.AddAttribute(19, "class", "flex items-center gap-2");

            content.OpenElement(20, "div");
            content.AddAttribute(21, "class", "font-semibold text-[17px] break-all line-clamp-1");
            content.AddContent(22, Account.ToDisplayName());
            content.CloseElement();

            // Status icon slot: Online shows a PersonAvailable icon in success colour and Offline
            // a PersonWarning icon in warning colour; any other status not listed below leaves
            // this div empty.
            content.OpenElement(24, "div");
            content.AddAttribute(25, "class", "flex items-center");
            if (Account.LoginStatus == SocialLoginStatus.Online)
            {
                content.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentIcon<Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonAvailable>>(26);
                content.AddAttribute(27, "style", "width:18px;min-width:18px;");
                content.AddComponentParameter(28, "Color", Microsoft.FluentUI.AspNetCore.Components.Color.Success);
                content.AddComponentParameter(29, "Value", new Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonAvailable());
                content.CloseComponent();
            }
            else if (Account.LoginStatus == SocialLoginStatus.Offline)
            {
                content.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentIcon<Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonWarning>>(30);
                content.AddAttribute(31, "style", "width:18px;min-width:18px;");
                content.AddComponentParameter(32, "Color", Microsoft.FluentUI.AspNetCore.Components.Color.Warning);
                content.AddComponentParameter(33, "Value", new Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonWarning());
                content.CloseComponent();
            }
            else if (Account.LoginStatus == SocialLoginStatus.Pending)
            {
                // Same icon as Offline; only the error colour tells Pending apart.
                content.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentIcon<Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonWarning>>(34);
                content.AddAttribute(35, "style", "width:18px;min-width:18px;");
                content.AddComponentParameter(36, "Color", Microsoft.FluentUI.AspNetCore.Components.Color.Error);
                content.AddComponentParameter(37, "Value", new Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20.PersonWarning());
                content.CloseComponent();
            }
            // Closes the icon slot, then the name row opened at sequence 18.
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(39, "div");
            content.AddAttribute(40, "class", "text-sm text-muted break-all line-clamp-1");
            content.AddContent(41, Account.ToDisplayRemarkName());
            content.CloseElement();

            content.CloseElement();
            content.CloseElement();

            // Chip row: weight level first, then one chip per tag in collection order, then
            // creation time. With no tags only the two fixed chips show, and flex-wrap moves any
            // overflow onto new lines.
            content.OpenElement(43, "div");
            content.AddAttribute(44, "class", "my-1 flex gap-2 flex-wrap text-text");

            content.OpenElement(45, "div");
            content.AddAttribute(46, "class", "text-xs px-2 py-[2px] rounded-full bg-slate-100");
            content.AddContent(47, Account.WeightLevel.ToDisplayText());
            content.CloseElement();

            foreach (var tag in Account.Tags)
            {
                content.OpenElement(48, "div");
                content.AddAttribute(49, "class", "text-xs px-2 py-[2px] rounded-full bg-slate-100");
                content.AddContent(50, tag.Name);
                content.CloseElement();
            }

            content.OpenElement(51, "div");
            content.AddAttribute(52, "class", "text-xs px-2 py-[2px] rounded-full bg-slate-100");
            // The creation time is formatted by ToDisplayRecentTime and prefixed with a fixed
            // label.
            content.AddContent(53, "创建: " + Account.CreatedAt.ToDisplayRecentTime());
            content.CloseElement();

            content.CloseElement();
            // Closes the chip row, then the gap-3 column that holds the header and the chips.
            content.CloseElement();

            // Static divider between the card content and the action buttons.
            content.AddMarkupContent(54, "<div class=\"border-t-1 border-gray-200 mt-3 mb-2\"></div>");

            content.OpenElement(55, "div");
            content.AddAttribute(56, "class", "flex gap-3 items-center justify-between");

            content.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(57);
            // StopPropagation keeps the click from bubbling to handlers on ancestor elements.
            content.AddComponentParameter(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Detail));
            content.AddComponentParameter(59, "StopPropagation", true);
            content.AddComponentParameter(60, "Class", "text-[13.5px]");
            content.AddComponentParameter(61, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20.PersonInfo());
            content.AddComponentParameter(62, "Appearance", Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Outline);
            content.AddComponentParameter(63, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(64, "查看详情")));
            content.CloseComponent();

            // The open-window button appears only when the account has a Browser. Without one, the
            // row holds just the detail button, which justify-between places at the start.
            if (Account.Browser != null)
            {
                content.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(65);
                content.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Open));
                content.AddComponentParameter(67, "StopPropagation", true);
                content.AddComponentParameter(68, "Class", "text-[13.5px]");
                content.AddComponentParameter(69, "IconStart", new Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20.Open());
                content.AddComponentParameter(70, "Appearance", Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Outline);
                content.AddComponentParameter(71, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(72, "打开窗口")));
                content.CloseComponent();
            }

            // Closes the button row, then the outer padded container.
            content.CloseElement();
            content.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
