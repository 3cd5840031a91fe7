/*
 * Opens the page designer for one site or template chosen by the route's Id and Template values.
 * OnInitializedAsync loads the OneSiteAggregate from OneSiteState, and BuildRenderTree renders
 * nothing until it is present, then passes it to PageDesigner.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.OneSite;
using Norvilio.OneSite.Components.Designer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

[Route("/onesite/{Id:long}/{Template:bool}")]
[Layout(typeof(MainLayout))]
[Authorize]
public class SiteDesigner : StateComponentBase
{
	[Parameter] public long Id { get; set; }
	[Parameter] public bool Template { get; set; }

	OneSiteAggregate? Define;

	[Inject]
	private OneSiteState State { get; set; } = null!;
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override async Task OnInitializedAsync()
	{
		// Loaded only in OnInitializedAsync, not in OnParametersSet. Renders before the await
		// finishes see Define as null.
		Define = await State.GetAsync(Id, Template);
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The page stays blank while loading, and also when GetAsync yields null.
		if (Define is null)
		{
			return;
		}

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "scroll-container w-full h-full");
		builder.OpenComponent<PageDesigner>(2);
		builder.AddComponentParameter(3, "Define", Define);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
