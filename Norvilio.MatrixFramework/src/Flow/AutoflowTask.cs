using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// A run of a flow; its Id is the id of the run's report.
/// </summary>
public abstract class AutoflowTask(Autoflow flow) : MatrixTask
{
    public Autoflow Flow { get; } = flow;

    /// <summary>The nodes the run goes through.</summary>
    public virtual AutoflowNodeKind Nodes => AutoflowNodeKind.None;
}
