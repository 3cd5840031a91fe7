using System.Collections.Immutable;

namespace Norvilio.Tracer;

/// <summary>
/// The trace of one run (a task or a flow), shown as one tab of the trace console.
/// </summary>
public class TraceBlock(string label) : ITraceLogger
{
    private ImmutableList<TraceEntry> _entries = ImmutableList<TraceEntry>.Empty;

    public Guid TraceId { get; } = Guid.NewGuid();

    public string Label { get; } = label;

    public TraceStatus Status { get; private set; } = TraceStatus.Pending;

    public IReadOnlyList<TraceEntry> Entries => _entries;

    public event Action<TraceEntry>? EntryAdded;

    /// <summary>
    /// Raised when an entry of the block (or one of its children) changes.
    /// </summary>
    public event Action? ContentChanged;

    public event Action<TraceBlock>? StatusChanged;

    public void SetStatus(TraceStatus status)
    {
        if (Status == status)
        {
            return;
        }

        Status = status;
        StatusChanged?.Invoke(this);
    }

    public TraceEntry Log(TraceLevel level, string text, Exception? exception = null)
        => Add(new TraceEntry(level, TraceStatus.Completed, null, [new TextSegment(text)], exception));

    public TraceEntry Begin(string label) => Add(new TraceEntry(TraceLevel.Info, TraceStatus.Active, label));

    public TraceEntry Add(TraceEntry entry)
    {
        ImmutableInterlocked.Update(ref _entries, (list, item) => list.Add(item), entry);
        entry.ContentChanged += OnContentChanged;
        EntryAdded?.Invoke(entry);
        return entry;
    }

    private void OnContentChanged() => ContentChanged?.Invoke();
}
