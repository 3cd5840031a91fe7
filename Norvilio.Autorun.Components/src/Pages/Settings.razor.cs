namespace Norvilio.Autorun.Components.Pages;

using System;
using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.Components;
using Norvilio.Identity.Components.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/settings")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Settings : ComponentBase
{
	[Inject]
	private EnvironmentState EnvironmentState { get; set; } = null!;

	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "scroll-container h-full w-full");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "flex flex-col gap-12 py-6 px-3 max-w-4xl mx-auto min-h-50");

		builder.OpenComponent<ProfileView>(4);
		builder.CloseComponent();

		builder.OpenComponent<BrandView>(6);
		// The version shown comes from the injected EnvironmentState, read on each render.
		builder.AddComponentParameter(7, "Version", EnvironmentState.Version);
		builder.CloseComponent();

		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "flex flex-col");
		builder.AddMarkupContent(11, "<div class=\"border-t-1 border-gray-200\"></div>");
		builder.OpenComponent<CopyrightBanner>(12);
		builder.AddComponentParameter(13, "Class", "mt-4 w-full");
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}
}
