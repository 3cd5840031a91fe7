// Stands in for SourceGeneration.ActionDispatcher's IActionDispatcher: sends an action to every subscriber of its type.
namespace SourceGeneration.ActionDispatcher;

public interface IActionDispatcher
{
    Task Notify(object action);
}
