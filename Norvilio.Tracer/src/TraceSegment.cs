namespace Norvilio.Tracer;

/// <summary>
/// One piece of an entry's content; the console renders each kind in its own way.
/// </summary>
public abstract record TraceSegment;

public sealed record TextSegment(string Text) : TraceSegment;
