/*
 * Layout that renders only the page body, adding no markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer;

class EmptyLayout : LayoutComponentBase
{
	/// <summary>
	/// Body is the sole frame, hence sequence 0.
	/// </summary>
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
		=> builder.AddContent(0, Body);
}
