/*
 * Edits one language's entry of a LocalizationText. OnParametersSet copies Value[Lang] into Text,
 * and TextChanged writes the typed text back under Lang and raises ValueChanged, which gives
 * two-way binding.
 */
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer;

public partial class LocalizationTextField : ComponentBase
{
    string Text;
    
    [Parameter]
    public LocalizationText Value { get; set; }
    
    [Parameter]
    public EventCallback<LocalizationText> ValueChanged { get; set; }
    
    [Parameter]
    public string Label { get; set; }
    
    [Parameter]
    public string Lang { get; set; }
    
    protected override void OnParametersSet()
    {
        Text = Value?[Lang];
    }

    Task TextChanged(string text)
    {
        Text = text;
        // When Value is null, a new LocalizationText is created here, so the first keystroke
        // produces the object the parent receives.
        Value ??= new LocalizationText();
        Value[Lang] = text;
        return ValueChanged.InvokeAsync(Value);
    }
    
    [Inject]
    IStringLocalizer Localizer { get; set; }
}
