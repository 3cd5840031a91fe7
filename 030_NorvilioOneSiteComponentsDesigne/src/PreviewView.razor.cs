using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer;

[Layout(typeof(EmptyLayout))]
[Route("/site/preview/{Id:long}")]
public partial class PreviewView : ComponentBase
{
    private Page Page;

    [Parameter]
    public long Id { get; set; }
    
    [Inject]
    private OneSiteState State { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
