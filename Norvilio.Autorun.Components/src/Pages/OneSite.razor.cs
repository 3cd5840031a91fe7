/*
 * Route /onesite needs an authorized user and shows SiteListView inside a full-size, padded scroll
 * container under MainLayout, passing the list no parameters.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.OneSite.Components.Designer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/onesite")]
[Layout(typeof(MainLayout))]
[Authorize]
public class OneSite : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		// Scrolling happens in this wrapper, so SiteListView needs no scroll handling of its own.
		builder.AddAttribute(1, "class", "flex py-4 px-6 w-full h-full scroll-container");
		builder.OpenComponent<SiteListView>(2);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
