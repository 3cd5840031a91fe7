/*
 * Required init-only inputs for a text-template dialog: the business scope and the template type
 * it works with.
 */
using Norvilio.MatrixFramework.Business;

namespace Norvilio.Autorun.Components.Business;

public sealed class TextTemplateDialogOptions
{
    public required BusinessScope Business { get; init; }
    public required TextTemplateType TemplateType { get; init; }
}
