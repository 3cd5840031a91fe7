/*
 * Bundles a business scope, post publish parameters and an edit-mode flag, all required at
 * creation and unchangeable afterwards.
 */
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;

namespace Norvilio.Autorun.Components.Publish;

public class BusinessPublishDialogOptions
{
	public required BusinessScope Business { get; init; }

	public required PostPublishParameters PublishParameters { get; init; }

	public required bool IsEditMode { get; init; }
}
