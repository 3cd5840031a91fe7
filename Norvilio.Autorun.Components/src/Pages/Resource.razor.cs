/*
 * Route /resource needs an authorized user and shows ResourceView in a padded full-size wrapper
 * under MainLayout. StorageType is not passed, so the view uses its own default.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.ObjectStorage.Components.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/resource")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Resource : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "flex py-4 w-full h-full");
		builder.OpenComponent<ResourceView>(2);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
