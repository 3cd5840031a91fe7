/*
 * Renders a dropdown that edits a MaxValueCondition. A numeric input and an optional strict
 * checkbox write only into private draft fields, and only the reset or confirm buttons publish a
 * condition through ValueChanged. OnParametersSet copies the incoming Value into the drafts, so
 * each parameter update from the parent overwrites unconfirmed edits. The open state lives in
 * Open: the button flips it, the menu reports changes through OpenChanged, and both action buttons
 * set it to false.
 */
using System.Linq.Expressions;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Shared;

public partial class MaxValueConditionMenu : ComponentBase
{
    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree once the outer menu has rendered; null
    /// before the first render.
    /// </summary>
    private Microsoft.FluentUI.AspNetCore.Components.FluentMenu? Ref;

    /// <summary>
    /// Draft fields edited by the inputs; their values reach the parent only through Confirm.
    /// </summary>
    private int MaxValue = 0;
    private bool Strict = false;
    /// <summary>
    /// Passed to the menu's Open parameter on every render, so changing this field opens or closes
    /// the menu on the next render.
    /// </summary>
    private bool Open = false;

    // 控件参数
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Style { get; set; }

    [Parameter] public string? Unit { get; set; }
    [Parameter] public string? EmptyLabel { get; set; }

    /// <summary>
    /// A null Min is passed to the number input as 0 and a null Max as int.MaxValue, so the
    /// defaults leave the upper end unbounded.
    /// </summary>
    [Parameter] public int? Min { get; set; } = 0;
    [Parameter] public int? Max { get; set; } = null;
    [Parameter] public bool DisableStrictOptions { get; set; } = false;

    [Parameter] public MaxValueCondition Value { get; set; }
    [Parameter] public EventCallback<MaxValueCondition> ValueChanged { get; set; }

    /// <summary>
    /// Runs on every parameter set, so a parent re-render discards unconfirmed drafts; any mode
    /// other than Strict loads an unchecked box.
    /// </summary>
    protected override void OnParametersSet()
    {
        MaxValue = Value.Value;
        Strict = Value.Mode == FilterMode.Strict;
    }

    /// <summary>
    /// Turns the condition off and closes the menu.
    /// </summary>
    private Task Reset()
    {
        Open = false;
        // Ignores the drafts and publishes default(MaxValueCondition) as the cleared condition.
        return ValueChanged.InvokeAsync(default);
    }

    /// <summary>
    /// Applies the drafts; a value of 0 turns the condition off.
    /// </summary>
    private Task Confirm()
    {
        Open = false;
        // For example, MaxValue 30 with Strict checked yields new
        // MaxValueCondition(FilterMode.Strict, 30), and unchecked yields FilterMode.Filter.
        // MaxValue 0 yields default whatever Strict is, so zero is never published as a limit.
        return ValueChanged.InvokeAsync(MaxValue == 0 ? default : new MaxValueCondition(Strict ? FilterMode.Strict : FilterMode.Filter, MaxValue));
    }

    private void SetMaxValue(int value)
    {
        MaxValue = value;
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        builder.AddComponentParameter(1, "PersistOnItemClick", true);
        builder.AddComponentParameter(2, "Open", Open);
        // Lets the menu report its own open or close back into Open, so the field matches what is
        // shown.
        builder.AddComponentParameter(3, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => Open = value));
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(5);
            menu.AddComponentParameter(6, "Class", Class);
            menu.AddComponentParameter(7, "Style", Style);
            menu.AddComponentParameter(8, "Appearance", ButtonAppearance.Subtle);
            // Toggles Open directly; because Open is passed back as a parameter, the next render
            // applies it to the menu.
            menu.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open = !Open));
            menu.AddComponentParameter(10, "BackgroundColor", "var(--colorNeutralBackground3)");
            menu.AddComponentParameter(11, "ChildContent", (RenderFragment)BuildButtonLabel);
            menu.CloseComponent();

            menu.OpenComponent<FluentMenuList>(20);
            menu.AddComponentParameter(21, "ChildContent", (RenderFragment)BuildMenuList);
            menu.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(67, value => Ref = (FluentMenu)value);
        builder.CloseComponent();
    }

    private void BuildButtonLabel(RenderTreeBuilder builder)
    {
        // Reads the committed Value, not the drafts, so the label changes only after the parent
        // passes back what Confirm or Reset published.
        if (Value.Mode == FilterMode.None)
        {
            builder.AddMarkupContent(12, "<div class=\"text-sm\">不筛选</div>");
            return;
        }

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "text-sm text-accent font-semibold");
        // Normal mode shows the number and unit alone; any other mode besides None gets the strict
        // suffix. For example, Value 5 with Unit "s" shows "5 s" in Normal mode, and "5 s" plus
        // the suffix otherwise.
        builder.AddContent(15, Value.Mode == FilterMode.Normal
            ? $"{Value.Value} {Unit}"
            : $"{Value.Value} {Unit} (严格)");
        builder.CloseElement();
    }

    private void BuildMenuList(RenderTreeBuilder builder)
    {
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "flex flex-col gap-2");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "flex flex-col gap-3 px-4 py-3");

        builder.OpenElement(26, "div");
        builder.OpenComponent<FluentNumberInput<int>>(27);
        builder.AddComponentParameter(28, "Class", "w-45");
        builder.AddComponentParameter(29, "Appearance", TextInputAppearance.FilledDarker);
        builder.AddComponentParameter(30, "Min", Min.GetValueOrDefault());
        builder.AddComponentParameter(31, "Max", Max.GetValueOrDefault(int.MaxValue));
        builder.AddComponentParameter(32, "Value", MaxValue);
        // The input writes straight into the draft MaxValue; ValueExpression names that same field
        // for the input's binding.
        builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<int>(this, SetMaxValue));
        builder.AddComponentParameter(34, "ValueExpression", (Expression<Func<int>>)(() => MaxValue));
        builder.AddComponentParameter(35, "EndTemplate", (RenderFragment)(end =>
        {
            if (!string.IsNullOrWhiteSpace(Unit))
            {
                end.OpenElement(36, "span");
                end.AddAttribute(37, "class", "text-sm");
                end.AddAttribute(38, "style", "text-wrap-mode:nowrap");
                end.AddContent(39, Unit);
                end.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // Hiding the checkbox does not reset Strict: it keeps what OnParametersSet loaded, so
        // Confirm can still emit FilterMode.Strict.
        if (!DisableStrictOptions)
        {
            builder.OpenElement(40, "div");
            builder.OpenComponent<FluentCheckbox>(41);
            builder.AddComponentParameter(42, "Value", Strict);
            builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Strict = value));
            builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<bool>>)(() => Strict));
            builder.AddComponentParameter(45, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(46, "严格匹配")));
            builder.CloseComponent();
            builder.AddMarkupContent(48, "<div class=\"ml-6 text-muted text-[13px]\">若无法获取视为未通过</div>");
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.AddMarkupContent(49, "<div class=\"border-t-1 border-gray-200\"></div>");

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "flex items-center gap-3 justify-between px-2");

        builder.OpenComponent<FluentButton>(52);
        builder.AddComponentParameter(53, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(54, "Color", "var(--color-accent)");
        builder.AddComponentParameter(55, "IconStart", new Icons.Regular.Size16.ArrowCounterclockwise());
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
        builder.AddComponentParameter(57, "ChildContent", (RenderFragment)(content => content.AddContent(58, Localizer["action.reset"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(60);
        builder.AddComponentParameter(61, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(62, "Color", "var(--color-accent)");
        builder.AddComponentParameter(63, "IconStart", new Icons.Regular.Size16.Checkmark());
        builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddComponentParameter(65, "ChildContent", (RenderFragment)(content => content.AddContent(66, Localizer["action.ok"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }
}
