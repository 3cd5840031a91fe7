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
}
