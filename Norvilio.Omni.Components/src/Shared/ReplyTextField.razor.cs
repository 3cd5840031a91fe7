/*
 * Renders a one-line outlined text input with two clickable icons in its end slot: one opens a
 * translate dialog seeded with the current text, the other opens a quick-reply dialog. Each icon
 * has a tooltip, tied to it through an element id built from a per-instance GUID. Typed text goes
 * straight to the parent's ValueChanged. When a dialog returns a non-null string, the component
 * stores it in Value and raises ValueChanged, so a bound parent gets the new text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.AI;
using Norvilio.Omni.Components.Chat.Dialogs;
using Microsoft.Extensions.Localization;

namespace Norvilio.Omni.Components.Shared;

public class ReplyTextField : ComponentBase
{
    /// <summary>
    /// A new GUID per instance keeps the anchor ids unique, so several fields on one page don't
    /// attach their tooltips to each other's icons.
    /// </summary>
    private string id = Guid.NewGuid().ToString();

    [Parameter]
    public string? Placeholder { get; set; }
    [Parameter]
    public string? Value { get; set; }

    [Parameter]
    public int? Maxlength { get; set; }

    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The tooltips below find their icons by these ids; the prefixes keep the two icons apart,
        // e.g. "tr-<guid>" and "qr-<guid>".
        var translateAnchor = "tr-" + id;
        var quickReplyAnchor = "qr-" + id;

        builder.OpenComponent<FluentTextInput>(0);
        builder.AddComponentParameter(1, "Class", "w-full");
        builder.AddComponentParameter(2, "AutoComplete", "off");
        builder.AddComponentParameter(3, "Immediate", true);
        builder.AddComponentParameter(4, "MaxLength", Maxlength);
        builder.AddComponentParameter(5, "Appearance", TextInputAppearance.Outline);
        builder.AddComponentParameter(6, "Placeholder", Placeholder);
        builder.AddComponentParameter(7, "Value", Value);
        // The parent's callback is passed through, so this component's own Value changes on typing
        // only when the parent re-renders it with a new parameter.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string?>(this, ValueChanged));
        builder.AddComponentParameter(9, "EndTemplate", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "flex gap-3 items-center h-full");
            // slot="end" places the icon row inside the trailing edge of the text input.
            content.AddAttribute(12, "slot", "end");

            content.OpenComponent<FluentIcon<Icons.Regular.Size20.Translate>>(13);
            content.AddComponentParameter(14, "Id", translateAnchor);
            content.AddComponentParameter(15, "Value", new Icons.Regular.Size20.Translate());
            content.AddComponentParameter(16, "Class", "cursor-pointer");
            content.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenTranslate));
            content.CloseComponent();

            content.OpenComponent<FluentIcon<Icons.Regular.Size20.ChevronDoubleDown>>(18);
            content.AddComponentParameter(19, "Id", quickReplyAnchor);
            content.AddComponentParameter(20, "Value", new Icons.Regular.Size20.ChevronDoubleDown());
            content.AddComponentParameter(21, "Class", "cursor-pointer");
            content.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenQuickReply));
            content.CloseComponent();

            content.CloseElement();
        }));
        builder.CloseComponent();

        // Tooltips are siblings of the input rather than children, and they find their target only
        // through the matching Anchor id.
        builder.OpenComponent<FluentTooltip>(23);
        builder.AddComponentParameter(24, "Anchor", translateAnchor);
        builder.AddComponentParameter(25, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(26, Localizer["action.translate"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentTooltip>(27);
        builder.AddComponentParameter(28, "Anchor", quickReplyAnchor);
        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(30, Localizer["omni:label.quick_reply"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The current text is handed to the translate dialog; a null result leaves the field
    /// untouched.
    /// </summary>
    private async Task OpenTranslate()
    {
        var t = await DialogService.TranslateAsync(Localizer["action.translate"], Value!);

        if (t is not null)
        {
            // Value is set locally before notifying, so the field shows the dialog's text even
            // when the parent doesn't bind ValueChanged.
            Value = t;
            await ValueChanged.InvokeAsync(Value);
        }
    }

    /// <summary>
    /// Same flow as OpenTranslate, but the dialog starts without the current text, and its result
    /// replaces the whole value.
    /// </summary>
    private async Task OpenQuickReply()
    {
        var t = await DialogService.QuickReplyAsync(Localizer["omni:label.quick_reply"]);

        if (t is not null)
        {
            Value = t;
            await ValueChanged.InvokeAsync(Value);
        }
    }
}
