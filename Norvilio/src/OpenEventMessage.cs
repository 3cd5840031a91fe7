/*
 * Action event message with an optional URL that can be set only during object initialization.
 */
using SourceGeneration.ActionDispatcher;

namespace Norvilio;

public class OpenEventMessage(ActionEventLevel level, string title, string message, Exception? exception = null)
    : ActionEventMessage(level, title, message, exception)
{
    public string? OpenUrl { get; init; }
}
