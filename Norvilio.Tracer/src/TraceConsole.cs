using System.Collections.Immutable;

namespace Norvilio.Tracer;

/// <summary>
/// Holds the trace blocks of this session, newest first, for the trace console window.
/// </summary>
public class TraceConsole
{
    private ImmutableList<TraceBlock> _entries = ImmutableList<TraceBlock>.Empty;

    public IEnumerable<TraceBlock> Entries => _entries;

    public event Action<TraceBlock>? EntryAdded;

    public event Action<TraceBlock>? StatusChanged;

    public void Add(TraceBlock block)
    {
        ImmutableInterlocked.Update(ref _entries, (list, item) => list.Insert(0, item), block);
        block.StatusChanged += x => StatusChanged?.Invoke(x);
        EntryAdded?.Invoke(block);
    }
}
