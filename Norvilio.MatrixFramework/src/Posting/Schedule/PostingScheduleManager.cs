using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.MatrixFramework.Tasks;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Posting.Schedule;

/// <summary>
/// Keeps the posting plans in the posting database and hands them to the scheduler.
/// </summary>
public class PostingScheduleManager(IDbContextFactory<PostingDbContext> dbFactory, MatrixTaskScheduler scheduler,
    BusinessScopeManager businessScopes, MatrixState matrix, ILogger<PostingScheduleManager> logger)
{
    internal MatrixState Matrix => matrix;

    /// <summary>
    /// Creates or updates the database and schedules the plans of the loaded businesses.
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        await new DbContextMigratior(db, logger).MigrateAsync(cancellationToken).ConfigureAwait(false);
        foreach (var task in await db.ScheduledTasks.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false))
        {
            task.BusinessScope = businessScopes.BusinessScopes.FirstOrDefault(x => x.Id == task.BusinessScopeId)!;
            if (task.BusinessScope != null)
            {
                task.Manager = this;
                scheduler.Add(task);
            }
        }
    }

    /// <summary>
    /// Saves a new plan and schedules it.
    /// </summary>
    public async Task<PostingScheduledTask> AddAsync(BusinessScope business, PostPublishParameters parameters, ScheduleTrigger trigger,
        TimeSpan? maxDuration, TimeSpan? maxRandomDelay)
    {
        var task = new PostingScheduledTask
        {
            BusinessScopeId = business.Id,
            BusinessScope = business,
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

    internal async Task SaveAsync(PostingScheduledTask task)
    {
        task.BusinessScopeId = task.BusinessScope.Id;
        await using var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false);
        await db.Database.EnsureCreatedAsync().ConfigureAwait(false);
        db.ScheduledTasks.Update(task);
        await db.SaveChangesAsync().ConfigureAwait(false);
    }

    internal async Task DeleteAsync(PostingScheduledTask task)
    {
        await using var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false);
        db.ScheduledTasks.Remove(task);
        await db.SaveChangesAsync().ConfigureAwait(false);
    }
}
