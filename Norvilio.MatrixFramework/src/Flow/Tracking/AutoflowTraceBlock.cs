using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Flow.Tracking;

/// <summary>
/// The trace console's block of one flow run; the console shows the flow's platform beside it.
/// </summary>
public class AutoflowTraceBlock(Autoflow flow, string label) : TraceBlock(label)
{
    public Autoflow Flow { get; } = flow;
}
