// Stands in for SourceGeneration.ChangeTracking's interfaces. IChangeTracking itself is System.ComponentModel's.
using System.ComponentModel;

namespace SourceGeneration.ChangeTracking;

/// <summary>IsBaseChanged: the object's own values changed; IsCascadingChanged: a tracked child of it changed.</summary>
public interface ICascadingChangeTracking : IChangeTracking
{
    bool IsCascadingChanged { get; }

    bool IsBaseChanged { get; }
}

/// <summary>Raised on every change, before it is accepted.</summary>
public interface INotifyChanged
{
    event Action? Changed;
}

public interface IChangeTrackingObject<T>
{
    IChangeTracker<T> CreateTracker();
}

/// <summary>The owner calls AcceptChanges on its trackers when it accepts its changes, before it clears its flags.</summary>
public interface IChangeTracker
{
    void AcceptChanges();
}

public interface IChangeTracker<T> : IChangeTracker, IDisposable
{
    /// <summary>Raised after an accept in which at least one watch fired.</summary>
    event Action? OnChange;

    /// <summary>Runs <paramref name="callback"/> now with the current value, then after each accept in which the value changed under <paramref name="scope"/>.</summary>
    void Watch<TValue>(Func<T, TValue> selector, Action<TValue>? callback = null, ChangeTrackingScope scope = default);
}
