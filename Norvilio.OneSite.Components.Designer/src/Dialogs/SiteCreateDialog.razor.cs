using Norvilio.OneSite.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Norvilio.OneSite.Components.Designer.Dialogs;

/// <summary>
///  The create dialog for a site.
/// </summary>
public partial class SiteCreateDialog
{
	[CascadingParameter]
	private IDialogInstance? Instance { get; set; }

	public NewSiteData? NewSiteData { get; set; }

	/// <summary>
	/// Gets or sets the JS runtime.
	/// </summary>
	[Inject]
	private IJSRuntime JSRuntime { get; set; } = default!;

	/// <summary>
	/// Gets or sets the checklist.
	/// </summary>
	private IEnumerable<GettingStartedCheckList> CheckListItems { get; set; } = new List<GettingStartedCheckList>();
}
