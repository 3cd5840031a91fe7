/*
 * Route /resource-public needs an authorized user and shows ResourceView under MainLayout for
 * public storage, with markup otherwise matching the /resource page.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Components.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/resource-public")]
[Layout(typeof(MainLayout))]
[Authorize]
public class PublicResource : ComponentBase
{
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "flex py-4 w-full h-full");
		builder.OpenComponent<ResourceView>(2);
		// Setting StorageType to Public is the only difference from the /resource page.
		builder.AddComponentParameter(3, "StorageType", OssResourceStorageType.Public);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
