/*
 * Lays out a multi-line outlined text area with a strip of caller-supplied ChildContent positioned
 * over its bottom edge and aligned to the right. The text area's height is computed from Rows.
 * Value, ValueChanged and key-down events pass straight between the parent and the inner text
 * area, and the component holds no state of its own beyond its parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.AI;
using Norvilio.Omni.Components.Chat.Dialogs;
using Microsoft.Extensions.Localization;

namespace Norvilio.Omni.Components.Shared;

public class ToolbarTextArea : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Placeholder { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public string? Value { get; set; }
    [Parameter]
    public EventCallback<string?> ValueChanged { get; set; }

    [Parameter]
    public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public int Rows { get; set; } = 3;

    [Parameter]
    public int Maxlength { get; set; } = 2000;

    /// <summary>
    /// Height is 20 px per row plus a fixed 44 px; the default 3 rows give 3 * 20 + 44 = 104 px.
    /// </summary>
    private string Style => $"height:{(Rows * 20) + 44}px";

    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The relative wrapper is the positioning context for the absolutely placed strip below,
        // which keeps that strip inside the text area's box.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-full relative");

        builder.OpenComponent<FluentTextArea>(2);
        builder.AddComponentParameter(3, "Class", "w-full text-sm");
        builder.AddComponentParameter(4, "Id", Id);
        builder.AddComponentParameter(5, "Style", Style);
        builder.AddComponentParameter(6, "Placeholder", Placeholder);
        builder.AddComponentParameter(7, "Value", Value);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string?>(this, ValueChanged));
        builder.AddComponentParameter(9, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.AddComponentParameter(10, "Disabled", Disabled);
        builder.AddComponentParameter(11, "Autofocus", true);
        builder.AddComponentParameter(12, "Immediate", true);
        // Maxlength and Rows are cast to int? because Blazor requires a parameter value's type to
        // match the parameter's declared type, and a plain int here would fail when parameters are
        // set.
        builder.AddComponentParameter(13, "Maxlength", (int?)Maxlength);
        builder.AddComponentParameter(14, "Rows", (int?)Rows);
        builder.AddComponentParameter(15, "Appearance", FluentInputAppearance.Outline);
        builder.AddComponentParameter(16, "Embedded", true);
        builder.CloseComponent();

        builder.OpenElement(17, "div");
        // left-0 and right-0 stretch the strip across the full width, and justify-end pushes the
        // caller's controls to the right edge.
        builder.AddAttribute(18, "class", "absolute left-0 right-0 bottom-1 flex items-center justify-end px-2 gap-2");
        builder.AddContent(19, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
