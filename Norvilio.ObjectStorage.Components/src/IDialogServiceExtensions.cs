/*
 * Opens the resource picker as a modal dialog and returns the resources chosen in it.
 */
using Norvilio.ObjectStorage.Components.Resources;
using static Norvilio.ObjectStorage.Components.Resources.ResourceSelectDialog;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.ObjectStorage.Components;

public static class IDialogServiceExtensions
{
    public static async Task<List<OssResource>> SelectMediaAsync(
        this IDialogService dialogService,
        string title,
        SelectParameters options)
    {
        var result = await dialogService.ShowDialogAsync<ResourceSelectDialog>
            (dialog =>
            {
                dialog.Header.Title = title;
                dialog.Modal = true;
                dialog.Header.CloseAction.Visible = true;
                // Without the category list the dialog is narrower, 600px instead of 1000px.
                dialog.Width = options.HiddenCategoryList ? "600px" : "1000px";
                dialog.Parameters.Add("Content", options);
            });
         // Cancelling, or closing with no value, yields an empty list rather than null.
         if (result.Cancelled)
             return [];
         return result.GetValue<IEnumerable<OssResource>>()?.ToList() ?? [];
    }
}
