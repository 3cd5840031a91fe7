using System.Collections.Immutable;

namespace Norvilio.Tracer;

/// <summary>
/// One line of a trace. Children and content are replaced as a whole on each change, so the UI can
/// read them while a task is still writing.
/// </summary>
public class TraceEntry : ITraceLogger
{
    private ImmutableList<TraceEntry> _entries = ImmutableList<TraceEntry>.Empty;
    private ImmutableList<TraceSegment> _segments;

    public TraceEntry(TraceLevel level, TraceStatus status, string? label, IEnumerable<TraceSegment>? segments = null,
        Exception? exception = null)
    {
        Level = level;
        Status = status;
        Label = label;
        Exception = exception;
        _segments = segments?.ToImmutableList() ?? ImmutableList<TraceSegment>.Empty;
    }

    public Guid TraceId { get; } = Guid.NewGuid();

    public DateTimeOffset CreatedAt { get; } = DateTimeOffset.Now;

    public TraceLevel Level { get; private set; }

    public TraceStatus Status { get; private set; }

    public string? Label { get; }

    public Exception? Exception { get; private set; }

    public IEnumerable<TraceSegment> ContentSegments => _segments;

    public IReadOnlyList<TraceEntry> Entries => _entries;

    /// <summary>
    /// Raised on the writer's thread whenever the status, content or children change.
    /// </summary>
    public event Action? ContentChanged;

    public TraceEntry Log(TraceLevel level, string text, Exception? exception = null)
        => Add(new TraceEntry(level, TraceStatus.Completed, null, [new TextSegment(text)], exception));

    public TraceEntry Begin(string label) => Add(new TraceEntry(TraceLevel.Info, TraceStatus.Active, label));

    public TraceEntry Add(TraceEntry entry)
    {
        ImmutableInterlocked.Update(ref _entries, (list, item) => list.Add(item), entry);
        entry.ContentChanged += OnContentChanged;
        OnContentChanged();
        return entry;
    }

    public void Append(TraceSegment segment)
    {
        ImmutableInterlocked.Update(ref _segments, (list, item) => list.Add(item), segment);
        OnContentChanged();
    }

    public void Complete() => SetStatus(TraceStatus.Completed);

    public void Cancel() => SetStatus(TraceStatus.Cancelled);

    /// <summary>
    /// Marks the step failed at Error level, keeping the exception for the details dialog.
    /// </summary>
    public void Fail(Exception? exception = null)
    {
        Level = TraceLevel.Error;
        Exception = exception ?? Exception;
        SetStatus(TraceStatus.Failed);
    }

    /// <summary>
    /// Ends the step early at Warning level; the console shows it as interrupted ("中断").
    /// </summary>
    public void Interrupt()
    {
        Level = TraceLevel.Warning;
        SetStatus(TraceStatus.Completed);
    }

    private void SetStatus(TraceStatus status)
    {
        Status = status;
        OnContentChanged();
    }

    private void OnContentChanged() => ContentChanged?.Invoke();
}
