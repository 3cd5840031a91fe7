using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Tasks;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Posting.Schedule;

/// <summary>
/// A posting plan: at each trigger every account of its parameters posts for the business
/// (queued as one run). Kept in the posting database.
/// </summary>
[ChangeTracking]
public partial class PostingScheduledTask : MatrixScheduledTask
{
    public override string Type => "post";

    public long BusinessScopeId { get; set; }

    public partial BusinessScope BusinessScope { get; set; }

    public partial PostPublishParameters StartParameters { get; set; }

    internal PostingScheduleManager Manager { get; set; } = null!;

    protected internal override MatrixTask? CreateTask()
    {
        // The run counts the scheduler just set are kept.
        _ = Manager.SaveAsync(this);
        return StartParameters.CreateTask(BusinessScope, Manager.Matrix.Accounts, Id);
    }

    /// <summary>
    /// Applies the change, saves it and works out the next run.
    /// </summary>
    public async Task Update(Action<PostingScheduledTask> update)
    {
        update(this);
        await Manager.SaveAsync(this).ConfigureAwait(false);
        Scheduler?.Update(this);
    }

    public override async Task DeleteAsync()
    {
        await Manager.DeleteAsync(this).ConfigureAwait(false);
        await base.DeleteAsync().ConfigureAwait(false);
    }
}
