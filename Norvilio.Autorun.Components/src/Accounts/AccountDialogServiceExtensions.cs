using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.MatrixFramework;

namespace Norvilio.Autorun.Components.Accounts;

public static class AccountDialogServiceExtensions
{
    /// <summary>
    /// Opens the account picker; the picked accounts, or null when it is cancelled.
    /// </summary>
    public static async Task<List<MatrixAccount>?> SelectAccountsAsync(this IDialogService dialogService, string title, AccountSelectDialogOptions content)
    {
        var result = await dialogService.ShowDialogAsync<AccountMultipleSelectDialog>(options =>
        {
            options.Header.Title = title;
            options.Width = "1000px";
            options.Parameters.Add(nameof(AccountMultipleSelectDialog.Content), content);
        });
        return result.Cancelled ? null : result.GetValue<List<MatrixAccount>>();
    }
}
