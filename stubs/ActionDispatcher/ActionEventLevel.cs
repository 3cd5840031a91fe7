// Stands in for SourceGeneration.ActionDispatcher's ActionEventLevel: how serious an ActionEventMessage is.
namespace SourceGeneration.ActionDispatcher;

public enum ActionEventLevel
{
    Information,
    Success,
    Warning,
    Error,
}
