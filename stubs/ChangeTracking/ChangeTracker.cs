// Stands in for SourceGeneration.ChangeTracking's ChangeTracker<T>: the watches of one subscriber on one state object.
using System.Collections;
using System.Collections.Immutable;
using System.ComponentModel;

namespace SourceGeneration.ChangeTracking;

public sealed class ChangeTracker<T>(T state, Action<IChangeTracker<T>> onDispose) : IChangeTracker<T>
{
    private ImmutableArray<Watcher> _watchers = ImmutableArray<Watcher>.Empty;
    private bool _disposed;

    public event Action? OnChange;

    public void Watch<TValue>(Func<T, TValue> selector, Action<TValue>? callback = null, ChangeTrackingScope scope = default)
    {
        var watcher = new Watcher<TValue>(selector, callback, scope, state);
        ImmutableInterlocked.Update(ref _watchers, (list, item) => list.Add(item), (Watcher)watcher);
        callback?.Invoke(watcher.Value);
    }

    public void AcceptChanges()
    {
        if (_disposed)
            return;
        var fired = false;
        foreach (var watcher in _watchers)
            fired |= watcher.Evaluate(state);
        if (fired)
            OnChange?.Invoke();
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _watchers = ImmutableArray<Watcher>.Empty;
        OnChange = null;
        onDispose(this);
    }

    private abstract class Watcher
    {
        public abstract bool Evaluate(T state);
    }

    private sealed class Watcher<TValue> : Watcher
    {
        private readonly Func<T, TValue> _selector;
        private readonly Action<TValue>? _callback;
        private readonly ChangeTrackingScope _scope;
        private int _count;

        public Watcher(Func<T, TValue> selector, Action<TValue>? callback, ChangeTrackingScope scope, T state)
        {
            _selector = selector;
            _callback = callback;
            _scope = scope;
            Value = selector(state);
            _count = CountOf(Value);
        }

        public TValue Value { get; private set; }

        public override bool Evaluate(T state)
        {
            var value = _selector(state);
            var count = CountOf(value);
            var replaced = !EqualityComparer<TValue>.Default.Equals(Value, value);
            var changed = _scope switch
            {
                ChangeTrackingScope.Always => true,
                ChangeTrackingScope.CurrentInstanceOnly => replaced,
                ChangeTrackingScope.Growth => replaced || count != _count,
                ChangeTrackingScope.Cascading => replaced || value is IChangeTracking { IsChanged: true },
                _ => replaced || value switch
                {
                    ICascadingChangeTracking cascading => cascading.IsBaseChanged,
                    IChangeTracking tracking => tracking.IsChanged,
                    _ => false,
                },
            };
            Value = value;
            _count = count;
            if (changed)
                _callback?.Invoke(value);
            return changed;
        }

        private static int CountOf(TValue value) => value is ICollection collection ? collection.Count : -1;
    }
}
