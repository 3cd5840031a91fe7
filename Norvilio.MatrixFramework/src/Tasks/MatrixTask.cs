using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// A job run by the <see cref="MatrixTaskScheduler"/>. The scheduler sets the services, the
/// cancellation and the tracer, then calls ExecuteAsync; the status follows the outcome.
/// </summary>
public abstract class MatrixTask
{
    private static long _lastId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    private CancellationTokenSource _cancellation = new();

    public long Id { get; protected set; } = Interlocked.Increment(ref _lastId);

    public abstract string Name { get; }

    public virtual MatrixTaskType Type => MatrixTaskType.SingleItem;

    public MatrixTaskStatus Status { get; private set; }

    public DateTimeOffset StartedAt { get; private set; }

    public DateTimeOffset? EndedAt { get; private set; }

    /// <summary>
    /// What made the task fail; null unless Status is Failed.
    /// </summary>
    public Exception? Exception { get; private set; }

    public bool IsRunning => Status is MatrixTaskStatus.Running or MatrixTaskStatus.Canceling;

    public CancellationToken Cancellation => _cancellation.Token;

    public IServiceProvider Services { get; internal set; } = null!;

    public ITraceLogger? Tracer { get; set; }

    protected MatrixTaskScheduler Scheduler { get; private set; } = null!;

    /// <summary>
    /// The account the task works for, kept with its log.
    /// </summary>
    protected internal virtual Guid? AccountId => null;

    protected abstract Task ExecuteAsync();

    /// <summary>
    /// Called after every status change, before the change is dispatched.
    /// </summary>
    protected virtual void OnStatusChanged()
    {
    }

    /// <summary>
    /// Asks the task to stop; it ends as Canceled once ExecuteAsync gives up.
    /// </summary>
    public Task CancelAsync()
    {
        if (Status == MatrixTaskStatus.Running)
        {
            SetStatus(MatrixTaskStatus.Canceling);
        }

        return Status is MatrixTaskStatus.Pending or MatrixTaskStatus.Canceling
            ? _cancellation.CancelAsync()
            : Task.CompletedTask;
    }

    internal async Task RunAsync(MatrixTaskScheduler scheduler, CancellationToken parentCancellation)
    {
        Scheduler = scheduler;
        Services = scheduler.Services;
        if (parentCancellation.CanBeCanceled)
        {
            _cancellation = CancellationTokenSource.CreateLinkedTokenSource(_cancellation.Token, parentCancellation);
        }

        StartedAt = DateTimeOffset.Now;
        var entry = Tracer?.Begin(Name);
        if (_cancellation.IsCancellationRequested)
        {
            Finish(MatrixTaskStatus.Canceled, null, entry);
            return;
        }

        SetStatus(MatrixTaskStatus.Running);
        try
        {
            await ExecuteAsync().ConfigureAwait(false);
            Finish(_cancellation.IsCancellationRequested ? MatrixTaskStatus.Canceled : MatrixTaskStatus.Completed, null,
                entry);
        }
        catch (OperationCanceledException) when (_cancellation.IsCancellationRequested)
        {
            Finish(MatrixTaskStatus.Canceled, null, entry);
        }
        catch (Exception ex)
        {
            Finish(MatrixTaskStatus.Failed, ex, entry);
        }
    }

    private void Finish(MatrixTaskStatus status, Exception? exception, TraceEntry? entry)
    {
        Exception = exception;
        EndedAt = DateTimeOffset.Now;
        if (status == MatrixTaskStatus.Completed) entry?.Complete();
        else if (status == MatrixTaskStatus.Canceled) entry?.Cancel();
        else entry?.Fail(exception);
        SetStatus(status);
        Scheduler.WriteLog(this);
    }

    private void SetStatus(MatrixTaskStatus status)
    {
        Status = status;
        OnStatusChanged();
        Scheduler.OnTaskStatusChanged(this);
    }
}
