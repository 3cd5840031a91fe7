using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// A task the scheduler starts again and again by its trigger (a flow or a posting plan). The
/// scheduler keeps ExecutedCount, LastExecutedAt and NextAt; a task with no next run is expired.
/// </summary>
[ChangeTracking]
public abstract partial class MatrixScheduledTask
{
    public long Id { get; set; }

    /// <summary>
    /// "flow" or "post"; the side bar counts each kind.
    /// </summary>
    public abstract string Type { get; }

    public partial bool IsDisabled { get; set; }

    public partial ScheduleTrigger Trigger { get; set; }

    public partial TimeSpan? MaxDuration { get; set; }

    public partial TimeSpan? MaxRandomDelay { get; set; }

    public partial int ExecutedCount { get; set; }

    public partial DateTimeOffset? LastExecutedAt { get; set; }

    public partial DateTimeOffset? NextAt { get; set; }

    public bool IsExpired => NextAt == null;

    protected internal MatrixTaskScheduler? Scheduler { get; internal set; }

    /// <summary>
    /// The run to start now, or null to skip this occurrence (e.g. the last run is still going).
    /// </summary>
    protected internal abstract MatrixTask? CreateTask();

    public virtual Task DeleteAsync()
    {
        Scheduler?.Remove(this);
        return Task.CompletedTask;
    }

    internal DateTimeOffset? GetNextAt(DateTimeOffset after)
        => Trigger.MaxOccurrences > 0 && ExecutedCount >= Trigger.MaxOccurrences
            ? null
            : Trigger.GetNextOccurrence(after);
}
