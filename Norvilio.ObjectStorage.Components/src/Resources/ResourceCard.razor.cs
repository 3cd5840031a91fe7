/*
 * Renders one stored resource as a card: its thumbnail fills the card, with a menu button in the
 * top-right corner and a dark caption along the bottom showing the file name, creation date, size
 * and, when present, duration. The menu button and the FluentMenu are tied together by a shared
 * element id. The menu's Rename and Delete items each open a dialog through DialogService. The
 * resource's own RenameAsync or DeleteAsync is called only from the dialog's callback.
 */
using System.Threading.Tasks;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Client.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using RegularIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Welrevel.Extensions.Blazor;
using Welrevel.Utils.Extensions;
using SourceGeneration.ChangeTracking;
using Norvilio.Components;
using Norvilio.Components.Dialogs;

namespace Norvilio.ObjectStorage.Components.Resources;

public class ResourceCard : StateComponentBase
{
    [Parameter] public OssResource Resource { get; set; } = null!;
    [Parameter] public bool Disabled { get; set; }

    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ObjectStorageState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    private bool MenuOpen;

    /// <summary>
    /// Passes Resource to the inherited Watch under ChangeTrackingScope.Always. Because this runs
    /// only at initialization, a different Resource assigned to the parameter afterwards is not
    /// passed to Watch again.
    /// </summary>
    protected override void OnInitialized()
    {
        Watch<OssResource>(Resource, ChangeTrackingScope.Always);
    }

    /// <summary>
    /// The lambda receives the name entered in the dialog and forwards it to Resource.RenameAsync.
    /// The returned task is the dialog helper's task, not the rename itself.
    /// </summary>
    private Task Rename()
    {
        return DialogService.RenameAsync(Localizer["action.rename"], Resource.Content.FileName, 200, name => Resource.RenameAsync(name));
    }

    /// <summary>
    /// The help text is formatted with the file name as its argument, so the confirmation names the
    /// resource being removed. Deletion happens only through the callback the helper invokes.
    /// </summary>
    private Task Delete()
    {
        return DialogService.ConfirmDeleteAsync(
            Localizer["action.delete"],
            Localizer["oss:action.resource.delete.help--name", Resource.Content.FileName], Localizer["action.delete"],
            () => Resource.DeleteAsync());
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentCard>(0);
        builder.AddComponentParameter(1, "Class", "flex flex-col text-left bg-neutral-50");
        builder.AddComponentParameter(2, "Style", "height:fit-content");
        builder.AddComponentParameter(3, "Padding", "0");
        // The card body is supplied as a method-group RenderFragment. BuildCardContent therefore
        // starts its own sequence numbering at 0, independent of this method.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "relative w-full h-80");

        builder.OpenElement(2, "img");
        builder.AddAttribute(3, "class", "w-full h-80 rounded object-contain bg-black");
        // GetThumbnailUrl is evaluated on every render, so the image source follows the current
        // Resource.
        builder.AddAttribute(4, "src", Resource.GetThumbnailUrl());
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "absolute top-0 right-0 flex flex-col gap-2 pt-3 px-3");

        builder.OpenComponent<FluentButton>(7);
        // This id must match the FluentMenu Trigger below; for Resource.Id 42 both are "r-42". It
        // also needs to be unique among cards on the page, so each menu anchors to its own button.
        builder.AddComponentParameter(8, "Id", $"r-{Resource.Id}");
        builder.AddComponentParameter(9, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
        builder.AddComponentParameter(10, "IconOnly", true);
        builder.AddComponentParameter(11, "Color", "white");
        builder.AddComponentParameter(12, "BackgroundColor", "transparent");
        // Keeps the click on the menu button from bubbling up to elements that enclose the card.
        builder.AddComponentParameter(13, "StopPropagation", true);
        builder.AddComponentParameter(14, "Disabled", Disabled);
        // Only toggles the field. The menu itself is opened through its Trigger binding to this
        // button's id.
        builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { MenuOpen = !MenuOpen; }));
        // The icon fragment gets its own builder, so its sequence numbers restart at 0.
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(icon =>
        {
            icon.OpenComponent<FluentIcon<RegularIcons.MoreHorizontal>>(0);
            icon.AddComponentParameter(1, "Value", new RegularIcons.MoreHorizontal());
            icon.AddComponentParameter(2, "Color", (Color?)Color.Custom);
            icon.AddComponentParameter(3, "CustomColor", "white");
            icon.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentMenu>(17);
        builder.AddComponentParameter(18, "Trigger", $"r-{Resource.Id}");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)BuildMenu);
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "absolute bottom-1 left-0 right-0 rounded");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "flex flex-col px-3 py-2");
        builder.AddAttribute(24, "style", "background-color:rgba(0,0,0,0.8)");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "text-sm line-clamp-3 break-all text-white");
        builder.AddContent(27, Resource.Content.FileName);
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "mt-1 text-[13px] flex gap-2 items-center h-full text-white/90");
        builder.OpenElement(30, "div");
        // The creation timestamp and the content size are formatted by the shared display helpers
        // rather than here.
        builder.AddContent(31, UnixTimeExtensions.ToDisplayLongDate(Resource.CreatedAt));
        builder.CloseElement();
        builder.OpenElement(32, "div");
        builder.AddContent(33, FileSizeExtensions.ToDisplayFileSize(Resource.Content.Size));
        builder.CloseElement();
        // Duration is shown only when positive. For example, 12 renders as "12s", while 0 leaves
        // out the whole block. Sequence numbers 34–36 stay fixed inside the branch, so the diff
        // stays stable when the block appears or disappears.
        if (Resource.Content.Duration > 0)
        {
            builder.OpenElement(34, "div");
            builder.AddContent(35, (object)Resource.Content.Duration);
            builder.AddMarkupContent(36, "s");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Both items invoke methods that open dialogs. EventCallback.Factory with this as receiver
    /// makes the component re-render after each handler's task completes.
    /// </summary>
    private void BuildMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenuList>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<FluentMenuItem>(0);
            items.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, Rename));
            items.AddComponentParameter(2, "IconStart", (Icon)new RegularIcons.Rename());
            items.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)Localizer["action.rename"])));
            items.CloseComponent();

            items.OpenComponent<FluentMenuItem>(4);
            items.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MenuItemEventArgs>(this, Delete));
            items.AddComponentParameter(6, "IconStart", (Icon)new RegularIcons.Delete());
            items.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)Localizer["action.delete"])));
            items.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
