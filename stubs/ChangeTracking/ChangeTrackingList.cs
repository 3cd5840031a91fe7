// Stands in for SourceGeneration.ChangeTracking's ChangeTrackingList<T>: a list that reports its own edits (base
// changes) and the changes of the tracked items in it (cascading changes) until AcceptChanges.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SourceGeneration.ChangeTracking;

public class ChangeTrackingList<T> : Collection<T>, INotifyChanged, ICascadingChangeTracking
{
    private bool _baseChanged;
    private bool _cascadingChanged;

    public ChangeTrackingList()
    {
    }

    public ChangeTrackingList(IEnumerable<T> items) : base(items.ToList())
    {
        foreach (var item in this)
            Hook(item);
    }

    public event Action? Changed;

    public bool IsChanged => _baseChanged || _cascadingChanged;

    public bool IsBaseChanged => _baseChanged;

    public bool IsCascadingChanged => _cascadingChanged;

    public void AcceptChanges()
    {
        if (_cascadingChanged)
        {
            foreach (var item in this)
            {
                if (item is IChangeTracking { IsChanged: true } tracking)
                    tracking.AcceptChanges();
            }
        }
        _baseChanged = false;
        _cascadingChanged = false;
    }

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        Hook(item);
        NotifyChanged();
    }

    protected override void SetItem(int index, T item)
    {
        Unhook(this[index]);
        base.SetItem(index, item);
        Hook(item);
        NotifyChanged();
    }

    protected override void RemoveItem(int index)
    {
        Unhook(this[index]);
        base.RemoveItem(index);
        NotifyChanged();
    }

    protected override void ClearItems()
    {
        foreach (var item in this)
            Unhook(item);
        base.ClearItems();
        NotifyChanged();
    }

    private void Hook(T item)
    {
        if (item is INotifyChanged notify)
        {
            notify.Changed += NotifyCascadingChanged;
            _cascadingChanged |= item is IChangeTracking { IsChanged: true };
        }
    }

    private void Unhook(T item)
    {
        if (item is INotifyChanged notify)
            notify.Changed -= NotifyCascadingChanged;
    }

    private void NotifyChanged()
    {
        _baseChanged = true;
        Changed?.Invoke();
    }

    private void NotifyCascadingChanged()
    {
        _cascadingChanged = true;
        Changed?.Invoke();
    }
}

public static class ChangeTrackingListExtensions
{
    public static ChangeTrackingList<T> ToChangeTrackingList<T>(this IEnumerable<T> source) => new(source);
}
