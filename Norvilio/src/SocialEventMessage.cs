/*
 * Action event message that also records which social account, if any, the event concerns.
 */
using SourceGeneration.ActionDispatcher;
using Norvilio.SocialSdk;

namespace Norvilio;

public class SocialEventMessage : ActionEventMessage
{
    public SocialEventMessage(ISocialAccount? account, ActionEventLevel level, string title, string message,
        Exception? exception = null) : base(level, title, message, exception)
    {
        Account = account;
    }

    /// <summary>
    /// Overload for events tied to no account: Account stays null and no exception is attached.
    /// </summary>
    public SocialEventMessage(ActionEventLevel level, string title, string message) : this(null, level, title, message)
    {
    }

    public ISocialAccount? Account { get; }
}
