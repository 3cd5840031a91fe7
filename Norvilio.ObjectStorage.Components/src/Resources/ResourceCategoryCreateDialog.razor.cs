/*
 * Asks for a name and creates a category for the given storage type in ObjectStorageState. The
 * text input writes each keystroke into Name, and the Create button stays disabled while Name is
 * null or whitespace. Create runs the state call, then closes the dialog on success. If the call
 * fails, the dialog stays open and the exception message is shown under the input. IsProcessing
 * drives the button's loading display during the call.
 */
using System;
using System.Linq.Expressions;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Client.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using FilledIcons16 = Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size16;
using RegularIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;

namespace Norvilio.ObjectStorage.Components.Resources;

public partial class ResourceCategoryCreateDialog : ComponentBase
{
    /// <summary>
    /// True only while Create is awaiting the state call and the dialog close.
    /// </summary>
    private bool IsProcessing;
    /// <summary>
    /// Starts as null, which IsNullOrWhiteSpace treats as empty, so Create is disabled until
    /// something is typed.
    /// </summary>
    private string Name = null!;
    /// <summary>
    /// Set only from a failed Create, and cleared at the start of the next attempt so stale
    /// messages disappear.
    /// </summary>
    private string? Error;
    
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;
    /// <summary>
    /// Passed unchanged as the first argument to CreateCategoryAsync, choosing which storage type
    /// the category belongs to.
    /// </summary>
    [Parameter] public OssResourceStorageType Content { get; set; }

    [Inject] private ObjectStorageState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Create is only reachable while the button is enabled, so Name is non-blank here. Surrounding
    /// whitespace is trimmed before sending: "  docs " becomes "docs".
    /// </summary>
    private async Task Create()
    {
        IsProcessing = true;
        Error = null;
        try
        {
            await State.CreateCategoryAsync(Content, Name.Trim());
            // Closing comes after creation, so a failed create leaves the dialog open with its
            // input intact.
            await DialogInstance.CloseAsync();
        }
        catch (Exception ex)
        {
            Error = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, so the button never stays in its loading state.
            IsProcessing = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildBody);
        builder.AddAttribute(2, "ActionTemplate", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentTextInput>(0);
        builder.AddComponentParameter(1, "Class", "w-full");
        builder.AddComponentParameter(2, "Appearance", TextInputAppearance.FilledDarker);
        builder.AddComponentParameter(3, "AutoComplete", "off");
        // Immediate updates Name on each keystroke rather than on blur. Without it, the Create
        // button's Disabled check would lag behind the typed text.
        builder.AddComponentParameter(4, "Immediate", true);
        // The input caps entry at 20 characters; the trim in Create can only shorten this.
        builder.AddComponentParameter(5, "MaxLength", (int?)20);
        builder.AddComponentParameter(6, "Placeholder", (string)Localizer["label.name"]);
        builder.AddComponentParameter(7, "Value", Name);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Name = value; }));
        // Names the bound field, as input components paired with Value and ValueChanged expect.
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => Name));
        builder.CloseComponent();

        // The separator and message appear only after a failed attempt.
        if (Error != null)
        {
            builder.AddMarkupContent(10, "<div class=\"border-t-1 border-gray-200 w-full my-4\"></div>");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "flex flex-row items-center");

            builder.OpenComponent<FluentIcon<FilledIcons16.ErrorCircle>>(13);
            builder.AddComponentParameter(14, "Value", new FilledIcons16.ErrorCircle());
            builder.AddComponentParameter(15, "Color", (Color?)Color.Error);
            builder.CloseComponent();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "ml-2 text-sm");
            builder.AddAttribute(18, "style", "color:var(--error)");
            builder.AddContent(19, Error);
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentButton>(0);
        builder.AddComponentParameter(1, "Appearance", (ButtonAppearance?)ButtonAppearance.Primary);
        builder.AddComponentParameter(2, "Class", "w-24");
        builder.AddComponentParameter(3, "Loading", IsProcessing);
        // Re-evaluated each render, which Immediate triggers per keystroke. A name of only spaces
        // keeps the button disabled.
        builder.AddComponentParameter(4, "Disabled", string.IsNullOrWhiteSpace(Name));
        builder.AddComponentParameter(5, "IconStart", (Icon)new RegularIcons.Add());
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)Localizer["action.create"])));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(8);
        builder.AddComponentParameter(9, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
        builder.AddComponentParameter(10, "Class", "w-20");
        // Cancel goes through the dialog instance directly and does not touch State.
        builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)Localizer["action.cancel"])));
        builder.CloseComponent();
    }
}
