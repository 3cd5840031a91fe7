/*
 * Route /proxy needs an authorized user and places ProxyView in a full-size scroll container under
 * MainLayout, with no parameters or content of its own.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.MatrixFramework.Components.Proxy;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/proxy")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Proxy : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "scroll-container h-full w-full");
		builder.OpenComponent<ProxyView>(2);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
