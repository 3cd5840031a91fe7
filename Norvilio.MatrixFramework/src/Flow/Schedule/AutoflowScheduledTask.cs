using System.ComponentModel.DataAnnotations.Schema;
using Norvilio.MatrixFramework.Tasks;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Flow.Schedule;

/// <summary>
/// A flow plan: at each trigger the flow runs with its start parameters, unless it is still
/// running (that occurrence is skipped). Kept in the flow database.
/// </summary>
[ChangeTracking]
public partial class AutoflowScheduledTask : MatrixScheduledTask
{
    public override string Type => "flow";

    public long FlowId { get; set; }

    [NotMapped] public partial Autoflow Flow { get; set; }

    public partial AutoflowStartParameters StartParameters { get; set; }

    [NotMapped] internal AutoflowScheduleManager Manager { get; set; } = null!;

    protected internal override MatrixTask? CreateTask()
    {
        // The run counts the scheduler just set are kept.
        _ = Manager.SaveAsync(this);
        return Flow.CreateRun(StartParameters, isScheduled: true);
    }

    /// <summary>
    /// Applies the change, saves it and works out the next run.
    /// </summary>
    public async Task Update(Action<AutoflowScheduledTask> update)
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
