/*
 * Shows a menu button for choosing an IntegerRange review band from 0 to 100 and reports the
 * choice through ValueChanged. Two number inputs edit local Min and Max drafts, which are kept so
 * that Min never exceeds Max, and Confirm sends them as a new range. Three preset buttons send a
 * fixed range directly instead. Every send goes through SetAsync, which also resets the drafts to
 * the sent range. The button's caption is worked out from the bound Value rather than from the
 * drafts, so it changes only once the parent passes the new Value back.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

public partial class ReviewThresholdFilterButton : ComponentBase
{
    private FluentMenu Menu = default!;
    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public IntegerRange Value { get; set; }
    [Parameter]
    public EventCallback<IntegerRange> ValueChanged { get; set; }
    
    /// <summary>
    /// Draft bounds shown in the number inputs. They differ from Value until Confirm or a preset
    /// sends them.
    /// </summary>
    private int Min;
    private int Max;

    /// <summary>
    /// The drafts are seeded from Value only once, here. After that, only SetAsync copies a range
    /// back into them, and a null Max becomes 100.
    /// </summary>
    protected override void OnInitialized()
    {
        Min = Value.Min;
        Max = Value.Max ?? 100;
    }

    /// <summary>
    /// Raising Min above Max pulls Max up with it. With Min 30 and Max 70, entering 80 leaves both
    /// at 80. This handler does not notify the parent.
    /// </summary>
    private void MinValueChanged(int value)
    {
        Min = value;
        if (Min > Max)
        {
            Max = value;
        }
    }

    /// <summary>
    /// Lowering Max below Min pulls Min down with it. With Min 30 and Max 70, entering 20 leaves
    /// both at 20, which keeps Min ≤ Max for Confirm.
    /// </summary>
    private void MaxValueChanged(int value)
    {
        Max = value;
        if (Max < Min)
        {
            Min = value;
        }
    }

    /// <summary>
    /// Every score waits for review (0-100).
    /// </summary>
    private Task AwaysReview() => SetAsync(new IntegerRange(0, 100));

    /// <summary>
    /// Everyone passes without AI (an empty range).
    /// </summary>
    private Task DirectPass() => SetAsync(default);

    /// <summary>
    /// The default band.
    /// </summary>
    private Task Reset() => SetAsync(AutoflowGroupFilterOptions.DefaultReviewThreshold);

    /// <summary>
    /// Sends the drafts as they stand. Because of the two handlers above, Min ≤ Max holds here, and
    /// the number inputs bound both to 0–100.
    /// </summary>
    private Task Confirm() => SetAsync(new IntegerRange(Min, Max));

    /// <summary>
    /// Shared path for Confirm and the presets. The drafts are reset first so the inputs show the
    /// range just chosen. With default, as DirectPass uses, Max falls back to 100 whenever it is
    /// null.
    /// </summary>
    private Task SetAsync(IntegerRange value)
    {
        Min = value.Min;
        Max = value.Max ?? 100;
        return ValueChanged.InvokeAsync(value);
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(2);
            menu.AddComponentParameter(3, "Class", Class);
            menu.AddComponentParameter(4, "Style", Style);
            menu.AddComponentParameter(5, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
            menu.AddComponentParameter(6, "BackgroundColor", "var(--colorNeutralBackground3)");
            menu.AddAttribute(7, "ChildContent", (RenderFragment)(summary =>
            {
                // The order of the checks matters. An empty range or one with Max 0 counts as the
                // pass-through preset before the 0–100 check is tried. For example, 0–0 shows that
                // label instead of "0% ~ 0%".
                if (Value.IsEmpty || Value.Max == 0)
                {
                    summary.AddMarkupContent(8, "<div class=\"text-sm text-accent font-semibold\">直接通过</div>");
                }
                else if (Value.Min == 0 && Value.Max == 100)
                {
                    summary.AddMarkupContent(9, "<div class=\"text-sm text-accent font-semibold\">总是人工审核</div>");
                }
                else
                {
                    // Any other band is shown as its bounds. For example, Min 30 and Max 70
                    // renders "30% ~ 70%".
                    summary.OpenElement(10, "div");
                    summary.AddAttribute(11, "class", "text-sm text-accent font-semibold");
                    summary.AddContent(12, $"{Value.Min}% ~ {Value.Max}%");
                    summary.CloseElement();
                }
            }));
            menu.CloseComponent();
            menu.AddMarkupContent(13, "\r\n    ");

            menu.OpenComponent<FluentMenuList>(14);
            menu.AddAttribute(15, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenElement(16, "div");
                list.AddAttribute(17, "class", "flex flex-col gap-2");

                list.OpenElement(18, "div");
                list.AddAttribute(19, "class", "flex items-center justify-between gap-3 px-4 py-3");

                list.OpenElement(20, "div");
                // Lower-bound input, clamped to 0–100. It displays the Min draft, and each change
                // goes through MinValueChanged so the pair stays ordered.
                list.OpenComponent<FluentNumberInput<int>>(21);
                list.AddComponentParameter(22, "Appearance", TextInputAppearance.FilledDarker);
                list.AddComponentParameter(23, "Label", "自动拒绝阈值 (低于该值拒绝)");
                list.AddComponentParameter(24, "Min", 0);
                list.AddComponentParameter(25, "Max", 100);
                list.AddComponentParameter(26, "Value", Min);
                list.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<int>(this, MinValueChanged));
                list.AddAttribute(28, "EndTemplate", (RenderFragment)(end =>
                {
                    end.AddMarkupContent(29, "<span style=\"text-wrap-mode:nowrap\">%</span>");
                }));
                list.CloseComponent();
                list.CloseElement();
                list.AddMarkupContent(30, "\r\n                ");

                list.OpenElement(31, "div");
                // Upper-bound input, mirroring the one above. Changes go through MaxValueChanged
                // and update only the Max draft until Confirm.
                list.OpenComponent<FluentNumberInput<int>>(32);
                list.AddComponentParameter(33, "Appearance", TextInputAppearance.FilledDarker);
                list.AddComponentParameter(34, "Label", "自动通过阈值（高于该值通过）");
                list.AddComponentParameter(35, "Min", 0);
                list.AddComponentParameter(36, "Max", 100);
                list.AddComponentParameter(37, "Value", Max);
                list.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<int>(this, MaxValueChanged));
                list.AddAttribute(39, "EndTemplate", (RenderFragment)(end =>
                {
                    end.AddMarkupContent(40, "<span style=\"text-wrap-mode:nowrap\">%</span>");
                }));
                list.CloseComponent();
                list.CloseElement();

                list.CloseElement();
                list.AddMarkupContent(41, "\r\n\r\n            <div class=\"border-t-1 border-gray-200\"></div>\r\n            ");

                list.OpenElement(42, "div");
                list.AddAttribute(43, "class", "flex items-center gap-3 justify-between px-2");

                // The first three buttons send preset ranges straight to the parent, and the last
                // one confirms the typed drafts. All four go through SetAsync.
                list.OpenComponent<FluentButton>(44);
                list.AddComponentParameter(45, "Color", "var(--color-accent)");
                list.AddComponentParameter(46, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
                list.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AwaysReview));
                list.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(49, "总是人工审核");
                }));
                list.CloseComponent();
                list.AddMarkupContent(50, "\r\n                ");

                list.OpenComponent<FluentButton>(51);
                list.AddComponentParameter(52, "Color", "var(--color-accent)");
                list.AddComponentParameter(53, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
                list.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DirectPass));
                list.AddAttribute(55, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(56, "直接通过(不进行AI识别)");
                }));
                list.CloseComponent();
                list.AddMarkupContent(57, "\r\n                ");

                list.OpenComponent<FluentButton>(58);
                list.AddComponentParameter(59, "Color", "var(--color-accent)");
                list.AddComponentParameter(60, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
                list.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
                list.AddAttribute(62, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(63, "恢复默认");
                }));
                list.CloseComponent();
                list.AddMarkupContent(64, "\r\n                ");

                list.OpenComponent<FluentButton>(65);
                list.AddComponentParameter(66, "Color", "var(--color-accent)");
                list.AddComponentParameter(67, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
                list.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                list.AddAttribute(69, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(70, Localizer["action.ok"].Value);
                }));
                list.CloseComponent();

                list.CloseElement();
                list.CloseElement();
            }));
            menu.CloseComponent();
        }));
        // Stores the rendered FluentMenu instance in the Menu field once the component is created.
        builder.AddComponentReferenceCapture(71, value => Menu = (FluentMenu)value);
        builder.CloseComponent();
    }
}
