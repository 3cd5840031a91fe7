/*
 * Toggles anchor flags on the edited grid content and invalidates the dialog form after each
 * change.
 */
using System.ComponentModel;
using Norvilio.OneSite.Contents;
using Welrevel.Extensions.Collections.Annotations;

namespace Norvilio.OneSite.Components.Designer.Editors;

partial class GridContentEditView
{
	protected AnchorTypes? ChosenAnchorType { get; set; }
	
	private void OnAnchorTypeChanged(AnchorTypes? anchorType)
	{
		if (anchorType == null)
			return;
	
		ChosenAnchorType = anchorType;
		if((Content.Anchor & anchorType) != anchorType)
		{
			Content.Anchor = Content.Anchor | anchorType.Value;
			DialogForm.Invalidate();
		}
		else
		{
			// Subtracting clears the flags, since this branch runs only when every bit of
			// anchorType is already set in Anchor.
			Content.Anchor = (AnchorTypes)(Content.Anchor - anchorType)!;
			DialogForm.Invalidate();
		}
	}
}
