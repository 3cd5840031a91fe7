using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Flow;

public partial class Autoflow
{
    /// <summary>
    /// Makes the flow Active with a run of the parameters for the scheduler to start; null when
    /// one runs already (that occurrence of a plan is skipped).
    /// </summary>
    internal AutoflowRunTask? CreateRun(AutoflowStartParameters parameters, bool isScheduled)
    {
        if (Status != AutoflowStatus.Off)
            return null;
        var task = new AutoflowRunTask(this, parameters, isScheduled);
        RunningTask = task;
        Status = AutoflowStatus.Active;
        Manager.AcceptChanges();
        return task;
    }
}
