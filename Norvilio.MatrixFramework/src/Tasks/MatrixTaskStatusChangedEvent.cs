namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// Dispatched through IActionDispatcher each time a task's status changes.
/// </summary>
public class MatrixTaskStatusChangedEvent(MatrixTask task)
{
    public MatrixTask Task { get; } = task;
}
