/*
 * Wraps the Fluent UI dialog service with two awaitable helpers that each open a dialog, wait for
 * it to close and turn its result into text. Each helper returns null when the user cancels, and
 * otherwise returns the dialog's value if that value is a string.
 */
using Norvilio.Omni.Components.Dialogs;
using Norvilio.Omni.Services;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Omni.Components;

public static class IDialogServiceExtensions
{
    public static async Task<string?> QuickReplyAsync(this IDialogService dialogService, string title)
    {
        var result = await dialogService.ShowDialogAsync<QuickReplyDialog>(dialog =>
        {
            dialog.Header.Title = title;
            dialog.Width = "960px";
        });
        if (result.Cancelled)
        {
            return null;
        }
        // The 'as' cast also yields null when the dialog closes with a non-string value, so
        // callers can't tell that case from a cancel.
        return result.Value as string;
    }

    public static async Task<string?> TranslateAsync(this IDialogService dialogService, string title, string text, string? lang = null)
    {
        var request = new OmniTranslateRequest()
        {
            Text = text,
            Lang = lang
        };
        // The request reaches the dialog as its Content parameter.
        var result = await dialogService.ShowDialogAsync<TranslateDialog>(dialog =>
        {
            dialog.Header.Title = title;
            dialog.Modal = true;
            dialog.Header.CloseAction.Visible = true;
            dialog.Width = "640px";
            dialog.Parameters.Add("Content", request);
        });
        if (result.Cancelled)
        {
            return null;
        }
        return result.Value as string;
    }
}
