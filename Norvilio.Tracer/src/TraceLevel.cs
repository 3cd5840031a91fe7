namespace Norvilio.Tracer;

public enum TraceLevel
{
    Debug,
    Info,
    Warning,
    Error,
}
