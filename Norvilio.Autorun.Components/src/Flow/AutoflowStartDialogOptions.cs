/*
 * Groups the init-only inputs for starting an Autoflow: the required flow, optional start
 * parameters and an edit-mode flag.
 */
using Norvilio.MatrixFramework.Flow;

namespace Norvilio.Autorun.Components.Flow;

public class AutoflowStartDialogOptions
{
    public required Autoflow Flow { get; init; }

    public AutoflowStartParameters? StartParameters { get; init; } = null;
    
    public bool IsEditMode { get; init; }
}
