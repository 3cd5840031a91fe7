namespace Norvilio.Autorun.Components.Pages;

using Norvilio.Autorun.Components.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

[Route("/tools")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Tools : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// This is a static notice with fixed text. The tools are marked as in development, so the
		// page has no controls.
		builder.AddMarkupContent(0, "<div class=\"flex flex-col gap-3 text-lg text-muted w-full h-full items-center justify-center pb-10\"><div class=\"flex flex-col gap-3 items-center justify-center w-full max-w-3xl text-center\"><div>该功能尚在开发中，将在后续版本中发布</div></div></div>");
	}
}
