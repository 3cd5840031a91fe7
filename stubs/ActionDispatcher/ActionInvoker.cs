// Stands in for SourceGeneration.ActionDispatcher's ActionInvoker: runs a user action and, when it throws,
// dispatches the failure as an error ActionEventMessage instead of letting it escape.
namespace SourceGeneration.ActionDispatcher;

public class ActionInvoker(IActionDispatcher dispatcher)
{
    public void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            _ = dispatcher.Notify(new ActionEventMessage(ActionEventLevel.Error, ex.GetType().Name, ex.Message, ex));
        }
    }
}
