using Norvilio.OneSite.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer.Dialogs;
/// <summary>
///  The Rename dialog for a site.
/// </summary>
public partial class SiteEditDialog
{
	[CascadingParameter]
	private FluentDialog? Instance { get; set; }

	/// <summary>
	/// The site being renamed.
	/// </summary>
	[Parameter, EditorRequired]
	public Site? Site { get; set; }

	
}
