using Microsoft.FluentUI.AspNetCore.Components;
using Delete = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20.Delete;

namespace Norvilio.Components.Dialogs;

public static class IDialogServiceExtensions
{
    /// <summary>
    /// Shows a modal that runs <see cref="ConfirmDialogOptions.Action"/> on confirm. Completes when
    /// the dialog closes, whether confirmed or cancelled.
    /// </summary>
    public static Task ConfirmAsync(this IDialogService dialogService, string title, ConfirmDialogOptions options)
    {
        return dialogService.ShowDialogAsync<ConfirmDialog>(dialog =>
        {
            dialog.Header.Title = title;
            dialog.Header.CloseAction.Visible = true;
            dialog.Modal = true;
            dialog.Width = "480px";
            dialog.Parameters.Add(nameof(ConfirmDialog.Content), options);
        });
    }

    public static Task ConfirmDeleteAsync(this IDialogService dialogService, string title, string message, string confirmLabel, Func<Task> onConfirm)
    {
        return dialogService.ConfirmAsync(title, new ConfirmDialogOptions
        {
            Action = onConfirm,
            ConfirmLabel = confirmLabel,
            ConfirmIcon = new Delete(),
            Description = message,
            Danger = true
        });
    }

    public static Task RenameAsync(this IDialogService dialogService, string title, string name, int maxLength, Func<string, Task> rename)
    {
        return dialogService.ShowDialogAsync<RenameDialog>(dialog =>
        {
            dialog.Header.Title = title;
            dialog.Header.CloseAction.Visible = true;
            dialog.Modal = true;
            dialog.Width = "480px";
            dialog.Parameters.Add(nameof(RenameDialog.Content), new RenameDialog.Options(name, maxLength, rename));
        });
    }

    public static Task ToastSuccessAsync(this IDialogService dialogService, string message)
    {
        return dialogService.ShowSuccessAsync(message);
    }
}
