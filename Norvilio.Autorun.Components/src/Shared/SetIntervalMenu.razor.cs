/*
 * Edits an IntegerRange in the local Min and Max fields, which OnInitialized copies from Value
 * once, so later Value changes do not reach them. Each bound edit drags the other along so Min
 * never exceeds Max. Confirm sends the pair, Reset zeroes both and sends the default range, and
 * both close the menu through Open.
 */
using Norvilio.MatrixFramework;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

namespace Norvilio.Autorun.Components.Shared;

public partial class SetIntervalMenu
{
    private FluentMenu Ref;

    private bool Open;

    private int Min;
    private int Max;

    [Parameter]
    public string Class { get; set; }
    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public IntegerRange Value { get; set; }

    [Parameter]
    public EventCallback<IntegerRange> ValueChanged { get; set; }


    protected override void OnInitialized()
    {
        Min = Value.Min;
        // A Max with no value becomes 0 here.
        Max = Value.Max.GetValueOrDefault();
    }

    private void MinValueChanged(int value)
    {
        Min = value;

        // Example: Min 2, Max 5, new Min 8 gives Max 8, so the range is 8–8.
        if(Min > Max)
        {
            Max = value;
        }
    }

    private void MaxValueChanged(int value)
    {
        Max = value;

        // Example: Min 4, Max 6, new Max 1 gives Min 1, so the range is 1–1.
        if(Max < Min)
        {
            Min = value;
        }
    }

    /// <summary>
    /// Clears the interval ("无间隔") and closes the menu.
    /// </summary>
    private Task Reset()
    {
        Min = 0;
        Max = 0;
        Open = false;
        // The parent receives default(IntegerRange), not a range built from the zeroed fields.
        return ValueChanged.InvokeAsync(default);
    }

    private Task Confirm()
    {
        Open = false;
        return ValueChanged.InvokeAsync(new IntegerRange(Min, Max));
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
