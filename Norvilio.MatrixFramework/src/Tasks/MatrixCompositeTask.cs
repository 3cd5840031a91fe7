namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// Runs its tasks one after another under its own trace and cancellation. A failed task does not
/// stop the ones after it.
/// </summary>
public class MatrixCompositeTask(string name, List<MatrixTask> tasks) : MatrixTask
{
    public override string Name => name;

    public override MatrixTaskType Type => MatrixTaskType.Composite;

    public IReadOnlyList<MatrixTask> Tasks => tasks;

    protected override async Task ExecuteAsync()
    {
        foreach (var task in tasks)
        {
            Cancellation.ThrowIfCancellationRequested();
            task.Tracer ??= Tracer;
            await Scheduler.RunAsync(task, Cancellation).ConfigureAwait(false);
        }
    }
}
