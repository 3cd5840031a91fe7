using Microsoft.AspNetCore.Components;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;

namespace Welrevel.Extensions.Blazor;

/// <summary>A component that re-renders when the change-tracked state it watches accepts changes.</summary>
public abstract class StateComponentBase : ComponentBase, IDisposable
{
    private readonly StateBinding _binding;

    protected StateComponentBase() => _binding = new StateBinding(InvokeAsync, StateHasChanged);

    [Inject] protected IActionDispatcher Dispatcher { get; set; } = default!;

    [Inject] private IActionSubscriber Subscriber { get; set; } = default!;

    protected void Watch<TState>(TState state, ChangeTrackingScope changeTrackingScope = default)
        where TState : IChangeTrackingObject<TState>
        => _binding.Watch(state, x => x, null, changeTrackingScope);

    protected void Watch<TState, TValue>(TState state, Func<TState, TValue> selector, Action<TValue>? callback = null, ChangeTrackingScope changeTrackingScope = default)
        where TState : IChangeTrackingObject<TState>
        => _binding.Watch(state, selector, callback, changeTrackingScope);

    /// <summary>Runs <paramref name="handler"/> on the component's dispatcher for each dispatched <typeparamref name="TAction"/>, then re-renders unless told not to.</summary>
    protected void SubscribeAction<TAction>(Action<TAction> handler, bool stateHasChanged = true)
        => _binding.SubscribeAction(Subscriber, handler, stateHasChanged);

    protected virtual void OnDispose()
    {
    }

    public void Dispose()
    {
        _binding.Dispose();
        OnDispose();
    }
}
