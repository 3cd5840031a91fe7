/*
 * Edits a Background's color: Select opens a color dialog 760px wide and, unless it is cancelled,
 * writes the returned TailwindColor into Value.Color in place, without raising any change callback
 * to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;

namespace Norvilio.OneSite.Components.Designer;

public partial class BackgroundDesigner : ComponentBase
{
    [Parameter]
    public Background Value { get; set; }
    
    [Inject]
    IDialogService DialogService { get; set; }
    
    [Inject]
    IStringLocalizer Localizer { get; set; }

    async Task Select()
    {
        var result = await DialogService.ShowDialogAsync<Shared.ColorDialog>(options => options.Width = "760px");
        if (!result.Cancelled)
            Value.Color = result.GetValue<TailwindColor>();
    }
}
