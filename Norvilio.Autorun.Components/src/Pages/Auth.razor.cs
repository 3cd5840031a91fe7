/*
 * Sign-in page at /auth under RootLayout: renders AuthView and overlays a WindowControlBar pinned
 * to the top-right corner.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Components.Hybrid;
using Norvilio.Identity.Components.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/auth")]
[Layout(typeof(RootLayout))]
public class Auth : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<AuthView>(0);
		builder.CloseComponent();

		// The bar's wrapper is absolutely positioned at right-3 top-2, so it sits over AuthView's
		// content instead of taking layout space.
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "absolute right-3 top-2 app-no-drag-region");
		builder.OpenComponent<WindowControlBar>(4);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
