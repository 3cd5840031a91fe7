using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.MatrixFramework.Tracking;
using Norvilio.Tracer;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.Matrix;

public class MatrixTaskSchedulerTests
{
    internal sealed class DelegateTask(string name, Func<CancellationToken, Task> run) : MatrixTask
    {
        public override string Name => name;

        protected override Task ExecuteAsync() => run(Cancellation);
    }

    internal sealed class TestScheduledTask(Func<MatrixTask?> create) : MatrixScheduledTask
    {
        public override string Type => "post";

        protected internal override MatrixTask? CreateTask() => create();
    }

    internal static (MatrixTaskScheduler Scheduler, List<MatrixTaskStatus> Statuses, TraceConsole Console) Create()
    {
        var dispatcher = new ActionDispatcher();
        var statuses = new List<MatrixTaskStatus>();
        dispatcher.Subscribe<MatrixTaskStatusChangedEvent>(x => { lock (statuses) statuses.Add(x.Task.Status); });
        var console = new TraceConsole();
        return (new MatrixTaskScheduler(new ServiceCollection().BuildServiceProvider(), dispatcher, console), statuses, console);
    }

    [Fact]
    public async Task TaskStatusFollowsTheRunAndTheConsoleBlock()
    {
        var (scheduler, statuses, console) = Create();
        var gate = new TaskCompletionSource();
        var ok = new DelegateTask("ok", _ => gate.Task);

        var run = scheduler.ExecuteAsync(ok);
        Assert.Single(scheduler.RunningTasks);
        gate.SetResult();
        await run;

        Assert.Empty(scheduler.RunningTasks);
        Assert.Equal([MatrixTaskStatus.Running, MatrixTaskStatus.Completed], statuses);
        var block = Assert.IsType<TaskTraceBlock>(Assert.Single(console.Entries));
        Assert.Equal(TraceStatus.Completed, block.Status);
        Assert.Equal(TraceStatus.Completed, Assert.Single(block.Entries).Status);

        statuses.Clear();
        var error = new InvalidOperationException("boom");
        var failed = new DelegateTask("fail", _ => throw error);
        await scheduler.ExecuteAsync(failed);
        Assert.Equal([MatrixTaskStatus.Running, MatrixTaskStatus.Failed], statuses);
        Assert.Same(error, failed.Exception);
        Assert.Equal(TraceStatus.Failed, console.Entries.First().Status);

        statuses.Clear();
        var endless = new DelegateTask("endless", ct => Task.Delay(Timeout.Infinite, ct));
        run = scheduler.ExecuteAsync(endless);
        while (endless.Status != MatrixTaskStatus.Running) await Task.Delay(5);
        await endless.CancelAsync();
        await run;
        Assert.Equal([MatrixTaskStatus.Running, MatrixTaskStatus.Canceling, MatrixTaskStatus.Canceled], statuses);
    }

    [Fact]
    public async Task CompositeTaskRunsPastAFailedChild()
    {
        var (scheduler, _, console) = Create();
        var failed = new DelegateTask("a", _ => throw new InvalidOperationException());
        var ok = new DelegateTask("b", _ => Task.CompletedTask);
        var composite = new MatrixCompositeTask("batch", [failed, ok]);

        await scheduler.ExecuteAsync(composite);

        Assert.Equal(MatrixTaskStatus.Failed, failed.Status);
        Assert.Equal(MatrixTaskStatus.Completed, ok.Status);
        Assert.Equal(MatrixTaskStatus.Completed, composite.Status);
        var block = Assert.Single(console.Entries);
        Assert.Equal(["batch", "a", "b"], block.Entries.Select(x => x.Label));
    }

    [Fact]
    public async Task DueScheduledTaskRunsUntilItsOccurrencesAreUsed()
    {
        var (scheduler, statuses, _) = Create();
        var runs = 0;
        var start = DateTimeOffset.Now.AddMinutes(1);
        var scheduled = new TestScheduledTask(() => new DelegateTask("run", _ => { Interlocked.Increment(ref runs); return Task.CompletedTask; }))
        {
            Trigger = new IntervalTrigger { StartAt = start, Interval = TimeSpan.FromHours(1), MaxOccurrences = 2 },
        };
        scheduler.Add(scheduled);
        scheduler.Add(new TestScheduledTask(() => null) { IsDisabled = true, Trigger = new IntervalTrigger { StartAt = start, Interval = TimeSpan.FromHours(1) } });
        Assert.Equal(start, scheduled.NextAt);
        Assert.Equal(1, scheduler.ScheduledTasks.Count(x => !x.IsDisabled && !x.IsExpired && x.Type == "post"));

        scheduler.Tick(start.AddMinutes(-1));
        Assert.Equal(0, scheduled.ExecutedCount);

        scheduler.Tick(start);
        Assert.Equal(start.AddHours(1), scheduled.NextAt);
        scheduler.Tick(start.AddHours(1));
        while (Volatile.Read(ref runs) < 2) await Task.Delay(5);

        Assert.Equal(2, scheduled.ExecutedCount);
        Assert.True(scheduled.IsExpired);
        Assert.Equal(0, scheduler.ScheduledTasks.Count(x => !x.IsDisabled && !x.IsExpired));
    }

    [Fact]
    public void CalendarTriggersPickTheNextMatchingDayAndTime()
    {
        var start = new DateTimeOffset(new DateTime(2025, 1, 6, 0, 0, 0, DateTimeKind.Local)); // a Monday
        var weekly = new WeeklyTrigger { StartAt = start, Days = [DayOfWeek.Wednesday], Times = [new(9, 0), new(18, 0)] };
        var at = new DateTimeOffset(new DateTime(2025, 1, 8, 10, 0, 0, DateTimeKind.Local));
        Assert.Equal(new DateTime(2025, 1, 8, 18, 0, 0), weekly.GetNextOccurrence(at)!.Value.LocalDateTime);

        var monthly = new MonthlyTrigger { StartAt = start, LastDayOfMonth = true, Times = [new(9, 0)], EndAt = start.AddDays(40) };
        Assert.Equal(new DateTime(2025, 1, 31, 9, 0, 0), monthly.GetNextOccurrence(start)!.Value.LocalDateTime);
        Assert.Null(monthly.GetNextOccurrence(start.AddDays(26)));

        var daily = new DailyTrigger { StartAt = start, IntervalDays = 3, Times = [new(8, 0)] };
        Assert.Equal(new DateTime(2025, 1, 9, 8, 0, 0), daily.GetNextOccurrence(start.AddHours(9))!.Value.LocalDateTime);
    }
}
