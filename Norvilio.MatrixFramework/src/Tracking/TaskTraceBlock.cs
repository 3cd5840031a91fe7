using Norvilio.MatrixFramework.Tasks;
using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Tracking;

/// <summary>
/// The trace console's block of one task run from the matrix (not a flow).
/// </summary>
public class TaskTraceBlock(MatrixTask task) : TraceBlock(task.Name)
{
    public MatrixTask Task { get; } = task;
}
