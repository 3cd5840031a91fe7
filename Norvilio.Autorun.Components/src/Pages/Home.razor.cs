/*
 * Entry route "/" for authorized users: it renders nothing and sends the user on to /account as
 * soon as it initializes.
 */
namespace Norvilio.Autorun.Components.Pages;

using System.Reflection.Metadata;
using Norvilio.Autorun.Components.Layouts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

[Route("/")]
[Layout(typeof(MainLayout))]
[Authorize]
public class Home : ComponentBase
{
	protected override void OnInitialized()
	{
		// replace: false keeps "/" in history, and forceLoad: false keeps the move inside the
		// running app.
		NavigationManager.NavigateTo("/account", replace: false, forceLoad: false);
	}

	[Inject]
	private NavigationManager NavigationManager { get; set; } = null!;
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;
}
