/*
 * Wraps a Fluent text area whose height follows a row count, and overlays ChildContent along its
 * bottom edge. The value, change and key-down callbacks pass straight through to the parent.
 */
using Welrevel.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using System.Linq.Expressions;

namespace Norvilio.Autorun.Components.Shared;

public class ToolbarTextArea : ComponentBase
{
    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    // 高度设定
    [Parameter] public int Rows { get; set; } = 3;

    /// <summary>
    /// Defaults to 2000 characters and is handed to the inner text area as its MaxLength.
    /// </summary>
    [Parameter] public int Maxlength { get; set; } = 2000;
    /// <summary>
    /// Each row adds 20 px to a fixed 44 px. The default 3 rows give 3 * 20 + 44 = 104 px, and 0
    /// rows give 44 px.
    /// </summary>
    private string Style => $"height:{Rows * 20 + 44}px";

    // 双向绑定
    [Parameter] public string Id { get; set; }

    [Parameter] public string Placeholder { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-full relative");
        builder.AddAttribute(2, "b-2fyixznuf1");

        builder.OpenComponent<FluentTextArea>(3);
        builder.AddComponentParameter(4, "Class", "w-full text-sm");
        builder.AddComponentParameter(5, "Id", Id);
        builder.AddComponentParameter(6, "Style", Style);
        builder.AddComponentParameter(7, "Placeholder", Placeholder);
        builder.AddComponentParameter(8, "Value", Value);
        // The parent's callbacks are rewrapped with this component as receiver. Because Immediate
        // is set, ValueChanged fires while the user types rather than only when the field loses
        // focus.
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create(this, ValueChanged));
        builder.AddComponentParameter(10, "onkeydown", EventCallback.Factory.Create(this, OnKeyDown));
        builder.AddComponentParameter(11, "Disabled", (bool?)Disabled);
        builder.AddComponentParameter(12, "Autofocus", true);
        builder.AddComponentParameter(13, "Immediate", true);
        builder.AddComponentParameter(14, "MaxLength", (int?)Maxlength);
        builder.AddComponentParameter(15, "Appearance", (TextAreaAppearance?)TextAreaAppearance.Outline);
        builder.CloseComponent();

        // This element is positioned absolutely against the relative wrapper, so ChildContent sits
        // right-aligned over the bottom of the text area instead of below it.
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "absolute left-0 right-0 bottom-1 flex items-center justify-end px-2 gap-2");
        builder.AddAttribute(19, "b-2fyixznuf1");
        builder.AddContent(20, ChildContent);
        builder.CloseElement();

        builder.CloseElement();
    }
}
