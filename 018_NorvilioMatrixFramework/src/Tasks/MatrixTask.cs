namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// A unit of work run for the matrix; an account shows the one it runs as its CurrentTask.
/// </summary>
public abstract class MatrixTask
{
    private readonly CancellationTokenSource _cancellation = new();

    public virtual string Name => GetType().Name;

    public CancellationToken Cancellation => _cancellation.Token;

    public Task CancelAsync() => _cancellation.CancelAsync();
}
