/*
 * Routable preview page at /site/preview/{Id}, rendered in EmptyLayout. On initialization it loads
 * the site definition for Id, then builds a RenderState for the site's first page with both
 * DesignMode and IsTemplate off.
 */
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

    private RenderState RenderState;

    [Parameter]
    public long Id { get; set; }
    
    [Inject]
    private OneSiteState State { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    /// <summary>The user's site with this id, as visitors see it.</summary>
    protected override async Task OnInitializedAsync()
    {
        var define = await State.GetAsync(Id, false);
        // An unknown id returns early and leaves both Page and RenderState null.
        if (define is null)
            return;
        var site = await define.GetSiteAsync();
        // Only the first page of the site is previewed, and Page.Site is set to the loaded site
        // before RenderState is built from both.
        Page = site.Pages[0];
        Page.Site = site;
        RenderState = new RenderState { Site = site, Page = Page, TenantId = define.TenantId, DesignMode = false, IsTemplate = false };
    }
}
