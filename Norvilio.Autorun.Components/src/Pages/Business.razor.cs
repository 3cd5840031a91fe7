/*
 * Route /business needs an authorized user and shows BusinessScopeView inside MainLayout, passing
 * no parameters and adding no markup of its own.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Business;
using Norvilio.Autorun.Components.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/business")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Business : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<BusinessScopeView>(0);
		builder.CloseComponent();
	}
}
