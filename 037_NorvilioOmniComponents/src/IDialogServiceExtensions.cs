using Norvilio.Omni.Components.Dialogs;
using Norvilio.Omni.Services;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Omni.Components;

public static class IDialogServiceExtensions
{
    public static async Task<string?> QuickReplyAsync(this IDialogService dialogService, string title)
    {
        var dialog = await dialogService.ShowDialogAsync<QuickReplyDialog>(new DialogParameters()
        {
            Title = title,
            Width = "960px"
        });
        var result = await dialog.Result;
        if (result.Cancelled)
        {
            return null;
        }
        // Returns null both on cancel and when the result is not a string.
        return result.Data as string;
    }

    public static async Task<string?> TranslateAsync(this IDialogService dialogService, string title, string text, string? lang = null)
    {
        var request = new OmniTranslateRequest()
        {
            Text = text,
            Lang = lang
        };
        // The cast to object selects the overload that passes the request to the dialog as its
        // data.
        var dialog = await dialogService.ShowDialogAsync<TranslateDialog>((object)request, new DialogParameters()
        {
            Title = title,
            Modal = true,
            ShowDismiss = true,
            Width = "640px",
            PreventScroll = false,
            PreventDismissOnOverlayClick = true
        });
        var result = await dialog.Result;
        if (result.Cancelled)
        {
            return null;
        }
        return result.Data as string;
    }
}
