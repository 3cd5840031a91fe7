/*
 * Renders a compact button that shows the current integer and opens a menu for editing it. The
 * menu holds a bounded number input plus reset and confirm buttons. Edits go into a private draft
 * value and reach the parent through ValueChanged only when one of those buttons is pressed. The
 * open state is kept locally: the button flips it, the menu's OpenChanged callback syncs it, and
 * both Reset and Confirm set it to false. The button label is always built from the Value
 * parameter, so it changes only after the parent passes the confirmed number back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using System;
using System.Linq.Expressions;

namespace Norvilio.Autorun.Components.Shared;
public partial class SetNumberMenu : ComponentBase
{
    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public string Unit { get; set; }

    [Parameter]
    public int Value { get; set; }
    /// <summary>
    /// Min doubles as the empty value: when Value equals it, or 0 if Min is null, the button shows
    /// EmptyLabel instead of a number, and Reset returns to it.
    /// </summary>
    [Parameter] public int? Min { get; set; } = 0;
    [Parameter]
    public string EmptyLabel { get; set; }

    /// <summary>
    /// A null Max leaves the input capped only at int.MaxValue.
    /// </summary>
    [Parameter]
    public int? Max { get; set; }

    [Parameter]
    public EventCallback<int> ValueChanged { get; set; }


    FluentMenu Ref;

    /// <summary>
    /// The open flag is passed to FluentMenu and held here so that Reset and Confirm can close the
    /// menu.
    /// </summary>
    bool Open;

    protected override void OnInitialized()
    {
        // The draft is seeded once from Value, so a Value the parent passes later does not
        // overwrite an edit in progress.
        NewValue = Value;
    }


    /// <summary>
    /// This draft is bound to the number input and stays private until Confirm hands it to
    /// ValueChanged.
    /// </summary>
    int NewValue;

    /// <summary>
    /// Sets the lowest value, which reads as "no limit", and closes the menu.
    /// </summary>
    private Task Reset()
    {
        // Example: with Min = 5 this confirms 5, and because Value then equals Min, the button
        // switches to the empty label.
        NewValue = Min ?? 0;
        return Confirm();
    }

    private Task Confirm()
    {
        // Open is cleared before ValueChanged is invoked, so the re-render after the click shows
        // the menu closed. ValueChanged is the only way the new number leaves the component.
        Open = false;
        return ValueChanged.InvokeAsync(NewValue);
    }

    [Inject]
    IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        // Keeps the menu open when its inner controls are clicked, so working in the input does
        // not dismiss it. Closing is driven through Open instead.
        builder.AddComponentParameter(1, "PersistOnItemClick", true);
        builder.AddComponentParameter(2, "Open", Open);
        // Picks up closes that the menu triggers itself, such as a click outside, so Open stays in
        // step with what is shown.
        builder.AddComponentParameter(3, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => Open = value));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            menuBuilder.OpenComponent<FluentMenuButton>(5);
            menuBuilder.AddComponentParameter(6, "Class", Class);
            menuBuilder.AddComponentParameter(7, "Style", Style);
            menuBuilder.AddComponentParameter(8, "Appearance", ButtonAppearance.Subtle);
            menuBuilder.AddComponentParameter(9, "BackgroundColor", "var(--colorNeutralBackground3)");
            // The button toggles Open directly instead of leaving the toggle to the menu.
            menuBuilder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open = !Open));
            menuBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // The two branches use separate sequence numbers (12–14 and 15–17), so switching
                // between the empty label and a number replaces the div rather than patching it.
                if (Value == (Min ?? 0))
                {
                    buttonBuilder.OpenElement(12, "div");
                    buttonBuilder.AddAttribute(13, "class", "text-sm");
                    // A built-in fallback text is used when no EmptyLabel is given.
                    buttonBuilder.AddContent(14, EmptyLabel ?? "不限制");
                    buttonBuilder.CloseElement();
                    return;
                }
                buttonBuilder.OpenElement(15, "div");
                buttonBuilder.AddAttribute(16, "class", "text-sm text-accent font-semibold");
                // For Value = 30 and Unit "min" this reads "30 min". A null Unit leaves a trailing
                // space.
                buttonBuilder.AddContent(17, $"{Value} {Unit}");
                buttonBuilder.CloseElement();
            }));
            menuBuilder.CloseComponent();
            menuBuilder.AddMarkupContent(18, "\r\n    ");
            menuBuilder.OpenComponent<FluentMenuList>(19);
            menuBuilder.AddAttribute(20, "ChildContent", (RenderFragment)RenderMenuList);
            menuBuilder.CloseComponent();
        }));
        // Stores the rendered FluentMenu instance in Ref.
        builder.AddComponentReferenceCapture(56, value => Ref = (FluentMenu)value);
        builder.CloseComponent();
    }

    private void RenderMenuList(RenderTreeBuilder builder)
    {
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "flex flex-col gap-2");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "px-4 py-3 flex items-center gap-2");
        // The input edits only NewValue, and Value stays untouched until Reset or Confirm runs.
        builder.OpenComponent<FluentNumberInput<int>>(25);
        builder.AddComponentParameter(26, "Class", "w-40");
        builder.AddComponentParameter(27, "Appearance", TextInputAppearance.FilledDarker);
        // The bounds follow the empty-value rule: the lower bound is Min or 0, and the upper bound
        // is Max or int.MaxValue.
        builder.AddComponentParameter(28, "Min", Min ?? 0);
        builder.AddComponentParameter(29, "Max", Max ?? int.MaxValue);
        builder.AddComponentParameter(30, "Value", NewValue);
        builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<int>(this, value => NewValue = value));
        // ValueExpression names the bound field, which Fluent input components expect alongside
        // Value and ValueChanged.
        builder.AddComponentParameter(32, "ValueExpression", (Expression<Func<int>>)(() => NewValue));
        builder.AddAttribute(33, "EndTemplate", (RenderFragment)(endBuilder =>
        {
            // The unit suffix is omitted when Unit is null, empty or whitespace, and the nowrap
            // style keeps a multi-word unit on one line.
            if (!string.IsNullOrWhiteSpace(Unit))
            {
                endBuilder.OpenElement(34, "span");
                endBuilder.AddAttribute(35, "class", "text-sm");
                endBuilder.AddAttribute(36, "style", "text-wrap-mode:nowrap");
                endBuilder.AddContent(37, Unit);
                endBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n\r\n            <div class=\"border-t-1 border-gray-200\"></div>\r\n\r\n            ");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "flex items-center gap-3 justify-between px-2");
        builder.OpenComponent<FluentButton>(41);
        builder.AddComponentParameter(42, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(43, "Color", "var(--color-accent)");
        builder.AddComponentParameter(44, "IconStart", new Size16.ArrowCounterclockwise());
        builder.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
        builder.AddAttribute(46, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // The button texts come from the localizer keys action.reset and action.ok.
            contentBuilder.AddContent(47, Localizer["action.reset"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(48, "\r\n                ");
        builder.OpenComponent<FluentButton>(49);
        builder.AddComponentParameter(50, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(51, "Color", "var(--color-accent)");
        builder.AddComponentParameter(52, "IconStart", new Size16.Checkmark());
        builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(55, Localizer["action.ok"].Value);
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
