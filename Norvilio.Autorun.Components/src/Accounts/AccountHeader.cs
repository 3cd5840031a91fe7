/*
 * Renders a compact inline account label made of a round avatar, an optional platform icon and the
 * display name, all sized by one height value. OnInitialized works out the avatar URL, display
 * name, inline style and optional class once. BuildRenderTree and RenderAvatar only read those
 * stored fields. When Tooltip is set, an AccountTooltip is rendered after the label and tied to it
 * through a per-instance element id.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Utilities;

namespace Norvilio.Autorun.Components.Accounts;

public class AccountHeader : ComponentBase
{
    [Parameter]
    public MatrixAccount Account { get; set; }

    [Parameter]
    public string? Height { get; set; }

    [Parameter]
    public bool Tooltip {  get; set; }

    [Parameter]
    public bool ShowPlatformIcon { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// This id is created once per instance, so the wrapper div's id and the tooltip's Anchor and
    /// key always match, even with several headers on one page.
    /// </summary>
    private string _id = Identifier.NewId();

    private string? _avatarUrl;

    private string? _displayName;

    private string? _style;

    private string? _class;

    /// <summary>
    /// This runs only once, so later changes to Height, Tooltip or Account never reach the stored
    /// fields. For example, with Height unset the 24px default gives height:24px;max-height:24px,
    /// used on both the wrapper and the avatar.
    /// </summary>
    protected override void OnInitialized()
    {
        Height ??= "24px";
        _avatarUrl = Account.GetAvatarUrl();
        _displayName = Account.ToDisplayName();

        _style = "height:" + Height + ";max-height:" + Height;
        if (Tooltip)
        {
            _class = "cursor-pointer";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Account is null)
        {
            return;
        }

        // Sequence numbers 4 to 13 belong to RenderAvatar, so this method skips them and every
        // source position keeps a unique number for diffing.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex gap-2 items-center overflow-hidden " + _class);
        builder.AddAttribute(2, "id", _id);
        builder.AddAttribute(3, "style", _style);

        RenderAvatar(builder);

        if (ShowPlatformIcon)
        {
            builder.OpenComponent<FluentIcon<Icon>>(14);
            builder.AddComponentParameter(15, "Class", "w-5 h-5");
            builder.AddComponentParameter(16, "Value", SocialPlatformIcons.Colored.GetIcon(Account.Platform.Id));
            builder.AddComponentParameter(17, "Color", Color.Neutral);
            builder.CloseComponent();
        }

        builder.OpenElement(18, "span");
        builder.AddAttribute(19, "class", Tooltip ? "underline underline-offset-3 whitespace-nowrap" : null);
        builder.AddContent(20, _displayName);
        builder.CloseElement();

        builder.CloseElement();

        // The tooltip is a sibling of the label, not a child, and finds its target through the
        // Anchor id.
        if (Tooltip)
        {
            builder.OpenComponent<AccountTooltip>(21);
            builder.AddComponentParameter(22, "Account", Account);
            builder.AddComponentParameter(23, "Anchor", _id);
            builder.SetKey(_id);
            builder.CloseComponent();
        }
    }

    private void RenderAvatar(RenderTreeBuilder builder)
    {
        if (_avatarUrl is not null)
        {
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "style", _style);
            builder.AddAttribute(6, "class", "rounded-full bg-gray-300");
            builder.AddAttribute(7, "crossorigin", "anonymous");
            builder.AddAttribute(8, "src", _avatarUrl);
            // If the image fails to load it switches to the local placeholder. Clearing onerror
            // stops an endless reload loop in case the placeholder fails too.
            builder.AddAttribute(9, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "img");
            builder.AddAttribute(11, "style", _style);
            builder.AddAttribute(12, "class", "rounded-full bg-gray-300 border-1 border-gray-300");
            builder.AddAttribute(13, "src", "avatar.svg");
            builder.CloseElement();
        }
    }
}
