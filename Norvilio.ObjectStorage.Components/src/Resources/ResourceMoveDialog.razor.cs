/*
 * Shows a dialog for moving resources of one storage type into another category. The left pane
 * lists the resources of the current category in a multi-select listbox, and the right pane is a
 * category list whose selection becomes the target. Items is rebuilt from ObjectStorageState
 * whenever the watched resource list changes, filtered by CurrentCategory. Pressing move hands the
 * selected resources and the target id to the caller's Content.Action and then closes the dialog;
 * if Action throws, the dialog stays open and shows the exception message. The render tree is
 * written by hand: BuildRenderTree passes BuildBody and BuildActions to FluentDialogBody, and
 * BuildOption renders each listbox entry.
 */
using System;
using System.Linq.Expressions;
using Norvilio.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.ObjectStorage.Components.Resources;

public partial class ResourceMoveDialog : StateComponentBase
{
    /// <summary>
    /// Category the dialog was opened from, whose resources are listed: null means all resources, 0
    /// means resources with no category, and any other value is a category id.
    /// </summary>
    private long? CurrentCategory;
    /// <summary>
    /// Category chosen in the right pane; Ok passes it to Content.Action unchanged, including 0.
    /// </summary>
    private long? TargetCategory;

    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; } = null!;

    [Inject]
    private AuthState AuthState { get; set; } = null!;

    [Inject]
    private ObjectStorageState State { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    private bool IsProcessing;
    private string? Error;

    /// <summary>
    /// Move is blocked when nothing is selected or the target equals the source. Example: opened
    /// from category 5 with the target still 0, the button is enabled once one item is selected;
    /// picking category 5 disables it again.
    /// </summary>
    private bool Disabled => !SelectedItems.Any() || TargetCategory == CurrentCategory;

    [Parameter]
    public MoveParameters Content { get; set; } = new();

    private IReadOnlyList<OssResource> Items = [];
    /// <summary>
    /// Replaced as a whole by the listbox's SelectedItemsChanged callback; its count is shown in
    /// the body header.
    /// </summary>
    private IEnumerable<OssResource> SelectedItems = [];

    /// <summary>
    /// Filters the resources State returns for Content.ResourceType by CurrentCategory. With no
    /// current category the list is used as returned; 0 keeps only resources whose CategoryId is
    /// null; any other value, such as 7, keeps those with CategoryId 7. The two filtered cases copy
    /// into a new list.
    /// </summary>
    private void ReloadResources()
    {
        var list = State.GetResources(Content.ResourceType);

        if (CurrentCategory is not { } currentCategory)
        {
            Items = list;
        }
        else if (currentCategory is 0)
        {
            Items = list
                .Where(x => x.CategoryId is null)
                .ToList();
        }
        else
        {
            Items = list
                .Where(x => x.CategoryId == currentCategory)
                .ToList();
        }
    }

    protected override void OnInitialized()
    {
        // With SelectedCategoryId 3 the listbox shows category 3, and moving to 3 stays disabled.
        CurrentCategory = Content.SelectedCategoryId;
        // The category list (without 全部) starts on 未分类 and raises nothing for it.
        TargetCategory = 0;
        // Asks the base class to rerun ReloadResources when the resource collection selected from
        // State changes, so Items follows that collection while the dialog is open.
        Watch(State, x => x.GetResources(Content.ResourceType), _ => ReloadResources(), ChangeTrackingScope.Always);
    }

    private async Task Ok()
    {
        // IsProcessing drives the move button's Loading state. Error is cleared so that a previous
        // failure's message disappears on retry.
        IsProcessing = true;
        Error = null;
        try
        {
            // The selection is copied into a new List because Action takes a List<OssResource>.
            // The dialog closes only after Action completes.
            await Content.Action([.. SelectedItems], TargetCategory);
            await DialogInstance.CloseAsync();
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open, and BuildBody renders this message below the two
            // panes.
            Error = ex.Message;
        }
        finally
        {
            // Runs on both success and failure, so the button always leaves its loading state.
            IsProcessing = false;
        }
    }

    private void SelectedCategoryChanged(ResourceFilter filter)
    {
        // Called by ResourceCategoryList through SelectedItemChanged; the filter's CategoryId
        // becomes the move target.
        TargetCategory = filter.CategoryId;
    }

    public Task Cancel()
    {
        // Closes the dialog through its cascaded instance without running Content.Action.
        return DialogInstance.CancelAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are constant per source position so Blazor's diff can match frames
        // between renders. The body fragment uses 3 to 58 and the action fragment starts at 59.
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddComponentParameter(1, "Class", "min-w-0");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildBody);
        builder.AddAttribute(59, "ActionTemplate", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex flex-row");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "multiple-select-box w-full min-w-0");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mb-2");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "text-base font-semibold");
        builder.AddContent(11, Localizer["label.selected"].Value);
        builder.OpenElement(12, "span");
        builder.AddContent(13, SelectedItems.Count());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(14, "\r\n                ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "flex flex-col scroll-container h-120");
        builder.OpenComponent<FluentListbox<OssResource, OssResource>>(17);
        builder.AddComponentParameter(18, "Width", "100%");
        builder.AddComponentParameter(19, "Appearance", ListAppearance.Outline);
        builder.AddComponentParameter(20, "Style", "margin-left:-12px");
        builder.AddComponentParameter(21, "Items", Items);
        builder.AddComponentParameter(22, "Multiple", true);
        // SelectedItems, SelectedItemsChanged and SelectedItemsExpression together form the
        // listbox's two-way binding of the selection.
        builder.AddComponentParameter(23, "SelectedItems", SelectedItems);
        builder.AddComponentParameter(24, "SelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<OssResource>>(this, value => SelectedItems = value));
        builder.AddComponentParameter(25, "SelectedItemsExpression",
            (Expression<Func<IEnumerable<OssResource>>>)(() => SelectedItems));
        builder.AddAttribute(26, "OptionTemplate", (RenderFragment<OssResource>)BuildOption);
        // Options are keyed by the resource Id as a string.
        builder.AddComponentParameter(26, "OptionValueToString", (Func<OssResource, string>)(x => x.Id.ToString()));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(41, "\r\n            <div class=\"border-l-1 border-gray-200 mx-5\"></div>\r\n\r\n            ");

        // Its selection reaches SelectedCategoryChanged. HiddenAllItem is set so that no
        // all-resources entry can become a target.
        builder.OpenComponent<ResourceCategoryList>(42);
        builder.AddComponentParameter(43, "StorageType", Content.ResourceType);
        builder.AddComponentParameter(44, "ContainerClass", "scroll-container h-120");
        builder.AddComponentParameter(45, "Class", "w-70 shrink-0");
        builder.AddComponentParameter(46, "SelectedItemChanged",
            EventCallback.Factory.Create<ResourceFilter>(this, SelectedCategoryChanged));
        builder.AddComponentParameter(47, "HiddenAllItem", true);
        builder.CloseComponent();

        builder.CloseElement();

        // Present only after Ok has caught an exception.
        if (Error != null)
        {
            builder.AddMarkupContent(48, "<div class=\"border-t-1 border-gray-200 w-full my-4\"></div>\r\n            ");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "flex flex-row items-center");
            builder.OpenComponent<FluentIcon<Icons.Filled.Size16.ErrorCircle>>(51);
            builder.AddComponentParameter(52, "Value", new Icons.Filled.Size16.ErrorCircle());
            builder.AddComponentParameter(53, "Color", Color.Error);
            builder.CloseComponent();
            builder.AddMarkupContent(54, "\r\n                ");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "ml-2 text-sm");
            builder.AddAttribute(57, "style", "color:var(--error)");
            builder.AddContent(58, Error);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Option template for one resource, showing its thumbnail, file name and size formatted by
    /// ToDisplayFileSize. pointer-events-none makes clicks on the inner elements land on the option
    /// itself.
    /// </summary>
    private RenderFragment BuildOption(OssResource context) => builder =>
    {
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "flex flex-row gap-3 pl-1 items-center pointer-events-none");
        builder.OpenElement(29, "img");
        builder.AddAttribute(30, "class", "h-10 w-10 min-w-10 object-cover rounded-lg");
        builder.AddAttribute(31, "src", context.GetThumbnailUrl());
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n                                ");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "flex flex-col gap-1");
        builder.OpenElement(35, "span");
        builder.AddContent(36, context.Content.FileName);
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n                                    ");
        builder.OpenElement(38, "span");
        builder.AddAttribute(39, "class", "text-sm text-muted");
        builder.AddContent(40, context.Content.Size.ToDisplayFileSize());
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// The spacer pushes both buttons to the right end. The move button is disabled through
    /// Disabled and shows loading while Ok runs.
    /// </summary>
    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "flex flex-row items-center w-full gap-3");
        builder.OpenComponent<FluentSpacer>(62);
        builder.CloseComponent();
        builder.AddMarkupContent(63, "\r\n            ");

        builder.OpenComponent<FluentButton>(64);
        builder.AddComponentParameter(65, "Appearance", ButtonAppearance.Primary);
        builder.AddComponentParameter(66, "Class", "w-18");
        builder.AddComponentParameter(67, "Disabled", Disabled);
        builder.AddComponentParameter(68, "Loading", IsProcessing);
        builder.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Ok));
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(71, Localizer["action.move"].Value);
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(72, "\r\n            ");

        builder.OpenComponent<FluentButton>(73);
        builder.AddComponentParameter(74, "Appearance", ButtonAppearance.Default);
        builder.AddComponentParameter(75, "Class", "w-18");
        builder.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(77, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(78, Localizer["action.cancel"].Value);
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Supplied by whoever opens the dialog. ResourceType picks which resources State returns,
    /// SelectedCategoryId becomes CurrentCategory, and Action performs the move with the selected
    /// resources and the target category id.
    /// </summary>
    public class MoveParameters
    {
        public OssResourceStorageType ResourceType { get; set; }
        public long? SelectedCategoryId { get; set; }
        public Func<List<OssResource>, long?, Task> Action { get; set; } = null!;
    }

    private class Category
    {
        public required string Id;
        public required string Name;
    }
}
