/*
 * Holds a run mode bound through Value and ValueChanged and maps it to text classes for display.
 * Set ignores uncheck events and re-picks of the current mode; otherwise it notifies the parent,
 * which is expected to pass the new Value back in.
 */
using Norvilio.MatrixFramework;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

public partial class RunModeMenu
{
    private FluentMenu _menu;

    [Parameter]
    public RunMode Value { get; set; }

    /// <summary>
    /// OnParametersSet overwrites this from Value on each parameter update, so a pick made in Set
    /// lasts only until the parent sends its own Value.
    /// </summary>
    private RunMode ModifyValue;

    [Parameter]
    public EventCallback<RunMode> ValueChanged { get; set; }


    protected override void OnParametersSet()
    {
        ModifyValue = Value;
    }

    /// <summary>
    /// A radio item reports both its check and its uncheck; only the check picks the mode.
    /// </summary>
    private Task Set(RunMode mode, bool check)
    {
        // Comparing with Value means clicking the active item raises no ValueChanged.
        if (!check || mode == Value)
        {
            return Task.CompletedTask;
        }

        ModifyValue = mode;
        return ValueChanged.InvokeAsync(mode);
    }

    private string GetModeColor()
    {
        // Keyed on Value, not ModifyValue, so the color changes only once the parent passes the
        // new mode back; any other mode falls back to the accent class.
        return Value switch
        {
            RunMode.Safety => "text-success font-semibold",
            RunMode.Fast => "text-warning font-semibold",
            RunMode.Dangerous => "text-error font-semibold",
            _ => "text-accent",
        };
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

}
