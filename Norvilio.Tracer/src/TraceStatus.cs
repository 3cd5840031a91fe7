namespace Norvilio.Tracer;

/// <summary>
/// Blocks call their working state Running, entries call it Active: one state under two names.
/// </summary>
public enum TraceStatus
{
    Pending,
    Active,
    Running = Active,
    Completed,
    Cancelled,
    Failed,
}
