using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Tracking;

/// <summary>
/// A trace line about work done by one account; the console shows the account beside it.
/// </summary>
public class AccountTraceEntry(MatrixAccount? account, TraceLevel level, TraceStatus status, string? label,
    IEnumerable<TraceSegment>? segments = null, Exception? exception = null)
    : TraceEntry(level, status, label, segments, exception)
{
    public MatrixAccount? Account { get; } = account;
}
