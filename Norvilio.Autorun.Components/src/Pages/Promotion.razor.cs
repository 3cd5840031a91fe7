/*
 * Route /promotion needs an authorized user and hosts PromotionView inside a scrollable page under
 * MainLayout.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.Identity.Components.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/promotion")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Promotion : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "scroll-container h-full w-full");
		builder.OpenElement(2, "div");
		// The inner wrapper caps the width at max-w-5xl and centres it, while the outer one fills
		// the page and scrolls.
		builder.AddAttribute(3, "class", "flex py-4 px-6 max-w-5xl mx-auto");
		builder.OpenComponent<PromotionView>(4);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}
}
