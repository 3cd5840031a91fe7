// Stands in for SourceGeneration.ActionDispatcher's ActionEventMessage: an action that tells the user about an outcome.
namespace SourceGeneration.ActionDispatcher;

public class ActionEventMessage(ActionEventLevel level, string title, string message, Exception? exception = null)
{
    public ActionEventLevel Level { get; } = level;

    public string Title { get; } = title;

    public string Message { get; } = message;

    public Exception? Exception { get; } = exception;
}
