using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Flow.Schedule;

/// <summary>
/// Keeps the flow plans in the flow database and hands them to the scheduler.
/// </summary>
public class AutoflowScheduleManager(IDbContextFactory<AutoflowDbContext> dbFactory, MatrixTaskScheduler scheduler, AutoflowManager flows)
{
    /// <summary>
    /// Schedules the plans of the loaded flows (after <see cref="AutoflowManager.LoadAsync"/>, which creates the tables).
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        foreach (var task in await db.ScheduledTasks.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false))
        {
            task.Flow = flows.Flows.FirstOrDefault(x => x.Id == task.FlowId)!;
            if (task.Flow != null)
            {
                task.Manager = this;
                scheduler.Add(task);
            }
        }
    }

    /// <summary>
    /// Saves a new plan and schedules it.
    /// </summary>
    public async Task<AutoflowScheduledTask> AddAsync(Autoflow flow, AutoflowStartParameters parameters, ScheduleTrigger trigger,
        TimeSpan? maxDuration, TimeSpan? maxRandomDelay)
    {
        var task = new AutoflowScheduledTask
        {
            FlowId = flow.Id,
            Flow = flow,
            StartParameters = parameters,
            Trigger = trigger,
            MaxDuration = maxDuration,
            MaxRandomDelay = maxRandomDelay,
            Manager = this,
        };
        await SaveAsync(task).ConfigureAwait(false);
        scheduler.Add(task);
        return task;
    }

    internal async Task SaveAsync(AutoflowScheduledTask task)
    {
        task.FlowId = task.Flow.Id;
        await using var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false);
        db.ScheduledTasks.Update(task);
        await db.SaveChangesAsync().ConfigureAwait(false);
    }

    internal async Task DeleteAsync(AutoflowScheduledTask task)
    {
        await using var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false);
        db.ScheduledTasks.Remove(task);
        await db.SaveChangesAsync().ConfigureAwait(false);
    }
}
