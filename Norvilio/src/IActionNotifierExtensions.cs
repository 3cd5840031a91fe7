/*
 * Wraps IActionDispatcher.Notify with shortcuts that build an event message at a fixed level
 * (Error, Warning, Success or Information) from a title and optional text. The account-bound
 * overloads build a SocialEventMessage that carries the account and, for errors and warnings, an
 * optional exception. The one account-free error overload builds a plain ActionEventMessage.
 */
using System;

using Norvilio.SocialSdk;

using SourceGeneration.ActionDispatcher;

namespace Norvilio;

public static class IActionNotifierExtensions
{
    public static void NotifyError(this IActionDispatcher notifier, string title, string? message = null)
        => notifier.Notify(new ActionEventMessage(ActionEventLevel.Error, title, message));

    public static void NotifyError(this IActionDispatcher notifier, ISocialAccount account, string title, string? message = null, Exception? exception = null)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Error, title, message, exception));

    /// <summary>
    /// A call that passes an exception as the third argument binds here, because an exception
    /// cannot convert to the string message of the other overload. The exception's Message becomes
    /// the text, and a null exception gives null text.
    /// </summary>
    public static void NotifyError(this IActionDispatcher notifier, ISocialAccount account, string title, Exception exception)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Error, title, exception?.Message, exception));

    public static void NotifyWarning(this IActionDispatcher notifier, ISocialAccount account, string title, string? message = null, Exception? exception = null)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Warning, title, message, exception));

    public static void NotifyWarning(this IActionDispatcher notifier, ISocialAccount account, string title, Exception exception)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Warning, title, exception?.Message, exception));

    /// <summary>
    /// Success and information messages always pass a null exception.
    /// </summary>
    public static void NotifySuccess(this IActionDispatcher notifier, ISocialAccount account, string title, string? message = null)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Success, title, message, null));

    public static void NotifyInformation(this IActionDispatcher notifier, ISocialAccount account, string title, string? message = null)
        => notifier.Notify(new SocialEventMessage(account, ActionEventLevel.Information, title, message, null));
}
