using System.Collections.Immutable;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tracking;
using Norvilio.Tracer;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// Runs the matrix tasks in the background and starts the scheduled ones when their trigger is
/// due. Each status change of a task is dispatched as a <see cref="MatrixTaskStatusChangedEvent"/>.
/// RunningTasks and ScheduledTasks are replaced as a whole on each change, so watchers see a new
/// list and readers never see one being edited.
/// </summary>
[ChangeTracking]
public partial class MatrixTaskScheduler : IDisposable
{
    private readonly object _lock = new();
    private readonly IActionDispatcher _dispatcher;
    private readonly TraceConsole _console;
    private Timer? _timer;
    private bool _logCreated;

    public MatrixTaskScheduler(IServiceProvider services, IActionDispatcher dispatcher, TraceConsole console)
    {
        Services = services;
        _dispatcher = dispatcher;
        _console = console;
    }

    public IServiceProvider Services { get; }

    /// <summary>
    /// The tasks started through Execute that have not finished yet, oldest first.
    /// </summary>
    public partial IReadOnlyList<MatrixTask> RunningTasks { get; private set; } = ImmutableList<MatrixTask>.Empty;

    public partial IReadOnlyList<MatrixScheduledTask> ScheduledTasks { get; private set; } =
        ImmutableList<MatrixScheduledTask>.Empty;

    /// <summary>
    /// Starts the task in the background. A task without a tracer gets its own block in the trace
    /// console.
    /// </summary>
    public void Execute(MatrixTask task) => _ = ExecuteAsync(task);

    /// <summary>
    /// Runs the task and returns when it has finished, whatever the outcome.
    /// </summary>
    public async Task ExecuteAsync(MatrixTask task)
    {
        TaskTraceBlock? block = null;
        if (task.Tracer == null)
        {
            block = new TaskTraceBlock(task);
            task.Tracer = block;
            _console.Add(block);
            block.SetStatus(TraceStatus.Running);
        }

        lock (_lock) RunningTasks = ((ImmutableList<MatrixTask>)RunningTasks).Add(task);
        AcceptChanges();
        try
        {
            // Off the caller's (UI) context, so Execute returns at once.
            await Task.Run(() => RunAsync(task, default)).ConfigureAwait(false);
        }
        finally
        {
            lock (_lock) RunningTasks = ((ImmutableList<MatrixTask>)RunningTasks).Remove(task);
            AcceptChanges();
            block?.SetStatus(task.Status switch
            {
                MatrixTaskStatus.Completed => TraceStatus.Completed,
                MatrixTaskStatus.Canceled => TraceStatus.Cancelled,
                _ => TraceStatus.Failed,
            });
        }
    }

    /// <summary>
    /// Runs a task inside another one (e.g. a composite), under the parent's cancellation.
    /// </summary>
    public Task RunAsync(MatrixTask task, CancellationToken parentCancellation)
        => task.RunAsync(this, parentCancellation);

    internal void OnTaskStatusChanged(MatrixTask task)
    {
        _ = _dispatcher.Notify(new MatrixTaskStatusChangedEvent(task));
    }

    /// <summary>
    /// Keeps a finished account task in the task log, when the log database is registered.
    /// </summary>
    internal void WriteLog(MatrixTask task)
    {
        if (task.AccountId is not { } accountId || Services.GetService<IDbContextFactory<MatrixLogDbContext>>() is not { } factory)
        {
            return;
        }

        try
        {
            using var db = factory.CreateDbContext();
            if (!_logCreated)
            {
                db.Database.EnsureCreated();
                _logCreated = true;
            }

            db.TaskLogs.Add(new MatrixTaskLog
            {
                TaskId = task.Id,
                AccountId = accountId,
                Name = task.Name,
                Status = task.Status,
                StartedAt = task.StartedAt,
                EndedAt = task.EndedAt ?? DateTimeOffset.Now,
                Message = task.Exception?.Message,
            });
            db.SaveChanges();
        }
        catch (Exception ex)
        {
            task.Tracer?.Error("任务日志保存失败", ex);
        }
    }

    public void Add(MatrixScheduledTask task)
    {
        task.Scheduler = this;
        task.NextAt = task.GetNextAt(DateTimeOffset.Now);
        lock (_lock) ScheduledTasks = ((ImmutableList<MatrixScheduledTask>)ScheduledTasks).Add(task);
        task.AcceptChanges();
        AcceptChanges();
        _timer ??= new Timer(_ => Tick(DateTimeOffset.Now), null, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
    }

    /// <summary>
    /// Applies a change of a scheduled task's trigger or state: its next run is worked out again
    /// and watchers are told.
    /// </summary>
    public void Update(MatrixScheduledTask task)
    {
        task.NextAt = task.GetNextAt(DateTimeOffset.Now);
        task.AcceptChanges();
        lock (_lock) ScheduledTasks = ((ImmutableList<MatrixScheduledTask>)ScheduledTasks).Replace(task, task);
        AcceptChanges();
    }

    public void Remove(MatrixScheduledTask task)
    {
        lock (_lock) ScheduledTasks = ((ImmutableList<MatrixScheduledTask>)ScheduledTasks).Remove(task);
        AcceptChanges();
    }

    /// <summary>
    /// Starts every enabled scheduled task whose next run is due at <paramref name="now"/>.
    /// </summary>
    internal void Tick(DateTimeOffset now)
    {
        foreach (var item in ScheduledTasks)
        {
            if (item.IsDisabled || item.NextAt is not { } nextAt || nextAt > now)
            {
                continue;
            }

            item.ExecutedCount++;
            item.LastExecutedAt = now;
            item.NextAt = item.GetNextAt(now);
            item.AcceptChanges();
            if (item.CreateTask() is { } task)
            {
                _ = StartScheduledAsync(task, item.MaxRandomDelay, item.MaxDuration);
            }
        }

        lock (_lock) ScheduledTasks = ImmutableList.CreateRange(ScheduledTasks);
        AcceptChanges();
    }

    private async Task StartScheduledAsync(MatrixTask task, TimeSpan? maxRandomDelay, TimeSpan? maxDuration)
    {
        if (maxRandomDelay > TimeSpan.Zero)
        {
            await Task.Delay(TimeSpan.FromSeconds(Random.Shared.NextDouble() * maxRandomDelay.Value.TotalSeconds))
                .ConfigureAwait(false);
        }

        if (maxDuration > TimeSpan.Zero)
        {
            _ = Task.Delay(maxDuration.Value).ContinueWith(_ => task.CancelAsync(), TaskScheduler.Default);
        }

        await ExecuteAsync(task).ConfigureAwait(false);
    }

    public void Dispose()
    {
        _timer?.Dispose();
        foreach (var task in RunningTasks)
        {
            _ = task.CancelAsync();
        }
    }
}
