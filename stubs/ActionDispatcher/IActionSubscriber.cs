// Stands in for SourceGeneration.ActionDispatcher's IActionSubscriber: handlers by action type; disposing the result unsubscribes.
namespace SourceGeneration.ActionDispatcher;

public interface IActionSubscriber
{
    IDisposable Subscribe<TAction>(Action<TAction> handler);

    IDisposable Subscribe<TAction>(Func<TAction, Task> handler);
}
