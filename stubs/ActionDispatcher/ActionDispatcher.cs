// Stands in for SourceGeneration.ActionDispatcher's dispatcher: one in-process bus; an action reaches the handlers
// of its own type and of its base types and interfaces, in subscription order.
using System.Collections.Immutable;

namespace SourceGeneration.ActionDispatcher;

public sealed class ActionDispatcher : IActionDispatcher, IActionSubscriber
{
    private ImmutableArray<Subscription> _subscriptions = ImmutableArray<Subscription>.Empty;

    public Task Notify(object action)
    {
        ArgumentNullException.ThrowIfNull(action);
        List<Task>? pending = null;
        foreach (var subscription in _subscriptions)
        {
            if (!subscription.ActionType.IsInstanceOfType(action))
                continue;
            Task task;
            try
            {
                task = subscription.Handler(action);
            }
            catch (Exception ex)
            {
                task = Task.FromException(ex);
            }
            if (!task.IsCompletedSuccessfully)
                (pending ??= []).Add(task);
        }
        return pending is null ? Task.CompletedTask : Task.WhenAll(pending);
    }

    public IDisposable Subscribe<TAction>(Action<TAction> handler)
        => Subscribe<TAction>(action =>
        {
            handler(action);
            return Task.CompletedTask;
        });

    public IDisposable Subscribe<TAction>(Func<TAction, Task> handler)
    {
        var subscription = new Subscription(this, typeof(TAction), action => handler((TAction)action));
        ImmutableInterlocked.Update(ref _subscriptions, (list, item) => list.Add(item), subscription);
        return subscription;
    }

    private sealed class Subscription(ActionDispatcher owner, Type actionType, Func<object, Task> handler) : IDisposable
    {
        public Type ActionType { get; } = actionType;

        public Func<object, Task> Handler { get; } = handler;

        public void Dispose() => ImmutableInterlocked.Update(ref owner._subscriptions, (list, item) => list.Remove(item), this);
    }
}
