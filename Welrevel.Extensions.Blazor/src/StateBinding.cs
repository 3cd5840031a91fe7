using Microsoft.AspNetCore.Components;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;

namespace Welrevel.Extensions.Blazor;

/// <summary>
/// The watches and action subscriptions of one component. A watch runs its callback at once with the current
/// value; after an accept of the state in which the value changed it runs the callback and re-renders on the
/// component's dispatcher. Everything is dropped when the component is disposed.
/// </summary>
internal sealed class StateBinding(Func<Action, Task> invokeAsync, Action render) : IDisposable
{
    private readonly List<IDisposable> _subscriptions = [];

    public void Watch<TState, TValue>(TState state, Func<TState, TValue> selector, Action<TValue>? callback, ChangeTrackingScope scope)
        where TState : IChangeTrackingObject<TState>
    {
        if (state is null)
            return;
        var tracker = state.CreateTracker();
        _subscriptions.Add(tracker);
        var initializing = true;
        tracker.Watch(selector, callback is null ? null : value =>
        {
            if (initializing)
                callback(value);
            else
                invokeAsync(() => callback(value));
        }, scope);
        initializing = false;
        tracker.OnChange += () => invokeAsync(render);
    }

    public void SubscribeAction<TAction>(IActionSubscriber subscriber, Action<TAction> handler, bool rerender)
        => _subscriptions.Add(subscriber.Subscribe<TAction>(action => invokeAsync(() =>
        {
            handler(action);
            if (rerender)
                render();
        })));

    public void Dispose()
    {
        foreach (var subscription in _subscriptions)
            subscription.Dispose();
        _subscriptions.Clear();
    }
}
