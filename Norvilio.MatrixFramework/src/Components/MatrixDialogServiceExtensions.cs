using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Components.Accounts;
using Norvilio.MatrixFramework.Components.Browser;

namespace Norvilio.MatrixFramework.Components;

public static class MatrixDialogServiceExtensions
{
    public static Task ShowAccountEditDialogAsync(this IDialogService dialogService, string title, MatrixAccount account)
        => ShowAsync<AccountEditDialog>(dialogService, title, "640px", account);

    public static Task ShowBrowserEditDialogAsync(this IDialogService dialogService, string title, MatrixBrowser browser)
        => ShowAsync<BrowserEditDialog>(dialogService, title, "520px", browser);

    public static Task ShowBrowserCreateDialogAsync(this IDialogService dialogService, string title)
        => ShowAsync<BrowserEditDialog>(dialogService, title, "520px", null);

    public static Task ShowBrowserImportCookieDialogAsync(this IDialogService dialogService, string title, MatrixBrowser browser)
        => ShowAsync<BrowserCookieDialog>(dialogService, title, "640px", browser, true);

    public static Task ShowBrowserExportCookieDialogAsync(this IDialogService dialogService, string title, MatrixBrowser browser)
        => ShowAsync<BrowserCookieDialog>(dialogService, title, "640px", browser);

    private static Task ShowAsync<TDialog>(IDialogService dialogService, string title, string width, object? content, bool import = false)
        where TDialog : Microsoft.AspNetCore.Components.ComponentBase
        => dialogService.ShowDialogAsync<TDialog>(options =>
        {
            options.Header.Title = title;
            options.Header.CloseAction.Visible = true;
            options.Modal = true;
            options.Width = width;
            options.Parameters.Add("Content", content);
            if (import)
                options.Parameters.Add(nameof(BrowserCookieDialog.Import), true);
        });
}
