namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// What kind of run a task is: one job, or a batch of jobs run one after another.
/// </summary>
public enum MatrixTaskType
{
    SingleItem,
    Composite,
}
