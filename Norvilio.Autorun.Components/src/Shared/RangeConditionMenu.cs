/*
 * Renders a dropdown menu for editing a numeric range filter: a button that summarizes the current
 * condition, and a panel with minimum and maximum number inputs, an optional strict checkbox, and
 * reset and confirm buttons. OnParametersSet copies the incoming Value into the private drafts
 * Strict, Min and Max. The inputs edit only those drafts, and the parent sees a change only when
 * Confirm or Reset raises ValueChanged. The Open field drives the menu's visibility: the button
 * toggles it, the menu writes its own changes back, and Reset and Confirm clear it before
 * notifying the parent.
 */
#nullable enable
namespace Norvilio.Autorun.Components.Shared
{
    using global::System;
    using global::System.Linq.Expressions;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.AspNetCore.Components.CompilerServices;
    using global::Microsoft.AspNetCore.Components.Rendering;
    using global::Microsoft.AspNetCore.Components.Web;
    using global::Microsoft.Extensions.Localization;
    using global::Norvilio.MatrixFramework.Flow;
    using global::Microsoft.FluentUI.AspNetCore.Components;
    using static global::Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;

    public partial class RangeConditionMenu : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The integer first arguments are sequence numbers the renderer diffs by. Each call site
        /// keeps its own fixed literal, so added calls need unused numbers, and conditional
        /// branches must not share them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<FluentMenu>(0);
            __builder.AddComponentParameter(1, "PersistOnItemClick", (object)true);
            __builder.AddComponentParameter(2, "Open", (object)Open);
            // Two-way binding, so a close made by the menu itself is written back into Open.
            // Without it, the next render would pass the stale true and reopen the menu.
            __builder.AddComponentParameter(3, "OpenChanged", (object)RuntimeHelpers.CreateInferredEventCallback(this, __value => Open = __value, Open));
            __builder.AddAttribute(4, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<FluentMenuButton>(5);
                __builder2.AddComponentParameter(6, "Class", RuntimeHelpers.TypeCheck<string?>(Class));
                __builder2.AddComponentParameter(7, "Style", RuntimeHelpers.TypeCheck<string?>(Style));
                __builder2.AddComponentParameter(8, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Subtle));
                __builder2.AddComponentParameter(9, "BackgroundColor", (object)"var(--colorNeutralBackground3)");
                // Toggles the draft visibility flag. The re-render after the callback passes the
                // new Open value to the menu.
                __builder2.AddComponentParameter(10, "OnClick", RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, () => { Open = !Open; })));
                __builder2.AddAttribute(11, "ChildContent", (RenderFragment)((__builder3) => {
                    // The label reads the confirmed Value, not the drafts, so it keeps showing the
                    // last applied condition while the user edits the inputs.
                    if (Value.Mode == FilterMode.None)
                    {
                        __builder3.AddMarkupContent(12, "<div class=\"text-sm\">不筛选</div>");
                    }
                    else if (Value.Mode == FilterMode.Include)
                    {
                        // For example, with Min 10, Max 20 and Unit "MB" this shows "10 MB ~ 20
                        // MB". If Max is null it shows "≥ 10 MB". A null Unit interpolates as an
                        // empty string, leaving only the numbers and spaces.
                        if (Value.Value.Max != null)
                        {
                            __builder3.OpenElement(13, "div");
                            __builder3.AddAttribute(14, "class", "text-sm text-accent font-semibold");
                            __builder3.AddContent(15, $"{Value.Value.Min} {Unit} ~ {Value.Value.Max} {Unit}");
                            __builder3.CloseElement();
                        }
                        else
                        {
                            __builder3.OpenElement(16, "div");
                            __builder3.AddAttribute(17, "class", "text-sm text-accent font-semibold");
                            __builder3.AddContent(18, $"≥ {Value.Value.Min} {Unit}");
                            __builder3.CloseElement();
                        }
                    }
                    else
                    {
                        if (Value.Value.Max != null)
                        {
                            __builder3.OpenElement(19, "div");
                            __builder3.AddAttribute(20, "class", "text-sm text-accent font-semibold");
                            __builder3.AddContent(21, $"{Value.Value.Min} {Unit} ~ {Value.Value.Max} {Unit} (严格)");
                            __builder3.CloseElement();
                        }
                        else
                        {
                            __builder3.OpenElement(22, "div");
                            __builder3.AddAttribute(23, "class", "text-sm text-accent font-semibold");
                            __builder3.AddContent(24, $"≥ {Value.Value.Min} {Unit} (严格)");
                            __builder3.CloseElement();
                        }
                    }
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(25, "\r\n    ");
                __builder2.OpenComponent<FluentMenuList>(26);
                __builder2.AddAttribute(27, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenElement(28, "div");
                    __builder3.AddAttribute(29, "class", "flex flex-col gap-2");
                    __builder3.OpenElement(30, "div");
                    __builder3.AddAttribute(31, "class", "flex flex-col gap-3 px-4 py-3");
                    __builder3.OpenElement(32, "div");
                    __builder3.AddAttribute(33, "class", "flex items-center gap-3");
                    __builder3.OpenElement(34, "div");
                    // The minimum input accepts 0 up to MaxValue, or int.MaxValue when MaxValue is
                    // unset. Its binding writes only the draft Min, and the parent is not notified
                    // until Confirm.
                    __builder3.OpenComponent<FluentNumberInput<int>>(35);
                    __builder3.AddComponentParameter(36, "Class", (object)"w-30");
                    __builder3.AddComponentParameter(37, "Appearance", RuntimeHelpers.TypeCheck<TextInputAppearance>(TextInputAppearance.FilledDarker));
                    __builder3.AddComponentParameter(38, "Label", (object)"最小值");
                    __builder3.AddComponentParameter(39, "Min", RuntimeHelpers.TypeCheck<int>(0));
                    __builder3.AddComponentParameter(40, "Max", RuntimeHelpers.TypeCheck<int>(MaxValue ?? int.MaxValue));
                    __builder3.AddComponentParameter(41, "Value", RuntimeHelpers.TypeCheck<int>(Min));
                    __builder3.AddComponentParameter(42, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<int>>(EventCallback.Factory.Create<int>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Min = __value, Min))));
                    __builder3.AddComponentParameter(43, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int>>>(() => Min));
                    __builder3.AddAttribute(44, "EndTemplate", (RenderFragment)((__builder4) => {
                        // The unit suffix is rendered only when Unit has visible characters. The
                        // nowrap style keeps it beside the number instead of breaking under it.
                        if (!string.IsNullOrWhiteSpace(Unit))
                        {
                            __builder4.OpenElement(45, "span");
                            __builder4.AddAttribute(46, "class", "text-sm");
                            __builder4.AddAttribute(47, "style", "text-wrap-mode:nowrap");
                            __builder4.AddContent(48, Unit);
                            __builder4.CloseElement();
                        }
                    }));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(49, "\r\n                    ");
                    __builder3.OpenElement(50, "div");
                    // Nullable so that an empty field means no upper bound. Clearing it sets Max
                    // to null, the placeholder appears, and after Confirm the button label
                    // switches to the "≥ Min" form.
                    __builder3.OpenComponent<FluentNumberInput<int?>>(51);
                    __builder3.AddComponentParameter(52, "Class", (object)"w-30");
                    __builder3.AddComponentParameter(53, "Placeholder", (object)"不限制");
                    __builder3.AddComponentParameter(54, "Appearance", RuntimeHelpers.TypeCheck<TextInputAppearance>(TextInputAppearance.FilledDarker));
                    __builder3.AddComponentParameter(55, "Label", (object)"最大值");
                    __builder3.AddComponentParameter(56, "Min", RuntimeHelpers.TypeCheck<int?>(0));
                    __builder3.AddComponentParameter(57, "Max", RuntimeHelpers.TypeCheck<int?>(MaxValue ?? int.MaxValue));
                    __builder3.AddComponentParameter(58, "Value", RuntimeHelpers.TypeCheck<int?>(Max));
                    __builder3.AddComponentParameter(59, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<int?>>(EventCallback.Factory.Create<int?>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Max = __value, Max))));
                    __builder3.AddComponentParameter(60, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<int?>>>(() => Max));
                    __builder3.AddAttribute(61, "EndTemplate", (RenderFragment)((__builder4) => {
                        if (!string.IsNullOrWhiteSpace(Unit))
                        {
                            __builder4.OpenElement(62, "span");
                            __builder4.AddAttribute(63, "class", "text-sm");
                            __builder4.AddAttribute(64, "style", "text-wrap-mode:nowrap");
                            __builder4.AddContent(65, Unit);
                            __builder4.CloseElement();
                        }
                    }));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    // Hiding the checkbox does not clear Strict. OnParametersSet still sets it
                    // from Value, so an incoming strict condition stays strict when confirmed.
                    if (!DisableStrictOptions)
                    {
                        __builder3.OpenElement(66, "div");
                        __builder3.OpenComponent<FluentCheckbox>(67);
                        __builder3.AddComponentParameter(68, "Value", RuntimeHelpers.TypeCheck<bool>(Strict));
                        __builder3.AddComponentParameter(69, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>(this, RuntimeHelpers.CreateInferredEventCallback(this, __value => Strict = __value, Strict))));
                        __builder3.AddComponentParameter(70, "ValueExpression", RuntimeHelpers.TypeCheck<Expression<Func<bool>>>(() => Strict));
                        __builder3.AddAttribute(71, "ChildContent", (RenderFragment)((__builder4) => {
                            __builder4.AddMarkupContent(72, "严格匹配");
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(73, "\r\n                        ");
                        // The hint states that when a value cannot be obtained, strict matching
                        // also treats the filter as failed.
                        __builder3.AddMarkupContent(74, "<div class=\"ml-6 text-muted text-[13px]\">若无法获取也视为筛选未通过</div>");
                        __builder3.CloseElement();
                    }
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(75, "\r\n\r\n            <div class=\"border-t-1 border-gray-200\"></div>\r\n\r\n            ");
                    __builder3.OpenElement(76, "div");
                    __builder3.AddAttribute(77, "class", "flex items-center gap-3 justify-between px-2");
                    __builder3.OpenComponent<FluentButton>(78);
                    __builder3.AddComponentParameter(79, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Subtle));
                    __builder3.AddComponentParameter(80, "Color", (object)"var(--color-accent)");
                    __builder3.AddComponentParameter(81, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new ArrowCounterclockwise()));
                    // Reset discards the drafts by reporting the default condition to the parent.
                    // The drafts are refreshed only if the parent passes new parameters.
                    __builder3.AddComponentParameter(82, "OnClick", RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, Reset)));
                    __builder3.AddAttribute(83, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(84, Localizer["action.reset"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(85, "\r\n                ");
                    __builder3.OpenComponent<FluentButton>(86);
                    __builder3.AddComponentParameter(87, "Appearance", RuntimeHelpers.TypeCheck<ButtonAppearance?>(ButtonAppearance.Subtle));
                    __builder3.AddComponentParameter(88, "Color", (object)"var(--color-accent)");
                    __builder3.AddComponentParameter(89, "IconStart", RuntimeHelpers.TypeCheck<Icon>(new Checkmark()));
                    // Confirm builds the condition from the current drafts, including edits the
                    // user has not otherwise committed.
                    __builder3.AddComponentParameter(90, "OnClick", RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(EventCallback.Factory.Create<MouseEventArgs>(this, Confirm)));
                    __builder3.AddAttribute(91, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(92, Localizer["action.ok"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            // Ref is reassigned on each render of the menu component, so it is only usable after
            // the first render has completed.
            __builder.AddComponentReferenceCapture(93, (__value) => {
                Ref = (FluentMenu)__value;
            });
            __builder.CloseComponent();
        }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree; it stays null before the first render.
        /// </summary>
        private FluentMenu? Ref;
        /// <summary>
        /// Starts false, so the menu is closed initially. It is changed only by the button toggle,
        /// the menu's OpenChanged binding, Reset and Confirm.
        /// </summary>
        private bool Open;

        [Parameter]
        public string? Class { get; set; }

        [Parameter]
        public string? Style { get; set; }

        [Parameter]
        public string? Unit { get; set; }

        [Parameter]
        public string? EmptyLabel { get; set; }


        /// <summary>
        /// Caps the upper bound of both number inputs; null falls back to int.MaxValue.
        /// </summary>
        [Parameter]
        public int? MaxValue { get; set; }

        [Parameter]
        public int? MinValue { get; set; }

        /// <summary>
        /// Read for the button label and copied into the drafts. The component never writes it
        /// back, so the parent must bind ValueChanged for a confirmed edit to stick.
        /// </summary>
        [Parameter]
        public RangeCondition Value { get; set; }
        [Parameter]
        public EventCallback<RangeCondition> ValueChanged { get; set; }


        /// <summary>
        /// Draft copies of Value's mode and bounds. The inputs and checkbox bind to these, which
        /// keeps unconfirmed edits out of Value.
        /// </summary>
        bool Strict;
        int Min;
        int? Max;

        [Parameter]
        public bool DisableStrictOptions { get; set; }

        /// <summary>
        /// Runs whenever the parent passes parameters, including ordinary parent re-renders. Any
        /// draft edits not yet confirmed are overwritten with the values from Value.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Only FilterMode.Strict checks the box. None and Include both leave it unchecked.
            Strict = Value.Mode == FilterMode.Strict;
            Min = Value.Value.Min;
            Max = Value.Value.Max;
        }

        /// <summary>
        /// Injected without a resource type, so a non-generic IStringLocalizer must be registered
        /// as a service. Otherwise rendering fails. A missing key such as "action.reset" shows the
        /// key itself as the button text.
        /// </summary>
        /// <summary>
        /// Turns the condition off and closes the menu.
        /// </summary>
        private Task Reset()
        {
            // Cleared before notifying the parent, so the re-render that follows the callback
            // closes the menu.
            Open = false;
            return ValueChanged.InvokeAsync(default);
        }

        /// <summary>
        /// Applies the drafts; 0 with no maximum turns the condition off.
        /// </summary>
        private Task Confirm()
        {
            // Closed first, as in Reset, so the menu shuts even if the parent's handler is slow.
            Open = false;
            // Max stays null when the maximum field is empty, giving an open-ended range. For
            // example, Min 5 with no Max yields the range that the label later shows as "≥ 5".
            var range = new MatrixFramework.IntegerRange(Min, Max);
            // The checkbox decides between the Strict and Include modes. Neither branch produces
            // None, so None is reached only through the default value.
            return ValueChanged.InvokeAsync(range.IsEmpty ? default : new RangeCondition(Strict ? FilterMode.Strict : FilterMode.Include, range));
        }

        /// <summary>
        /// Filled by dependency injection before the first render. BuildRenderTree reads it for the
        /// reset and confirm button captions.
        /// </summary>
        [Inject]
        private IStringLocalizer Localizer { get; set; } = default!;
    }
}
