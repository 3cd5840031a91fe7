namespace Norvilio.Tracer;

/// <summary>
/// Where a task or simulator writes what it does. Blocks take top-level entries, entries take
/// their children.
/// </summary>
public interface ITraceLogger
{
    /// <summary>
    /// Adds a finished entry with the given text.
    /// </summary>
    TraceEntry Log(TraceLevel level, string text, Exception? exception = null);

    /// <summary>
    /// Adds an entry for a step that is under way ("正在{label}"); end it with Complete, Cancel or
    /// Fail.
    /// </summary>
    TraceEntry Begin(string label);

    /// <summary>
    /// Adds an entry made by the caller, e.g. one that carries an account.
    /// </summary>
    TraceEntry Add(TraceEntry entry);
}

public static class TraceLoggerExtensions
{
    public static TraceEntry Info(this ITraceLogger logger, string text) => logger.Log(TraceLevel.Info, text);

    public static TraceEntry Warning(this ITraceLogger logger, string text) => logger.Log(TraceLevel.Warning, text);

    public static TraceEntry Error(this ITraceLogger logger, string text, Exception? exception = null)
        => logger.Log(TraceLevel.Error, text, exception);
}
