/*
 * Code-behind for a Blazor card that shows one MatrixAccount and handles its actions: opening its
 * window, unlocking, starting login, refresh and authorize tasks, deleting, resetting, and
 * importing or exporting the browser environment and cookies. The account's browser is captured
 * once at initialization into Device, and the browser-level handlers use that captured value.
 * Destructive actions are not run directly; they go to the dialog service as the Action of a
 * confirm dialog.
 */
using Norvilio.Components;
using Norvilio.Components.Dialogs;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Components;
using Norvilio.MatrixFramework.Flow;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;

namespace Norvilio.Autorun.Components.Accounts;

/// <summary>
/// 账号卡片组件。
/// </summary>
public partial class AccountCard : StateComponentBase
{
    /// <summary>
    /// Set only in OnInitialized from Account.Browser, so Reset and ExportEnv return early when the
    /// account had no browser at that point.
    /// </summary>
    private MatrixBrowser? Device;
    private bool MenuOpen;
    [Inject] NavigationManager Navigation { get; set; } = null!;
    [Inject] MatrixOptions Options { get; set; } = null!;
    [Inject] MatrixState State { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] ILanternApp App { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;
    [Parameter] public MatrixAccount Account { get; set; } = null!;
    [Parameter] public bool Disabled { get; set; } = false;

    protected override void OnInitialized()
    {
        Device = Account.Browser;

        // The IsRunning watch is registered only when a browser is attached, so accounts without
        // one never subscribe to running-state changes.
        if (Account.Browser != null)
        {
            // 包含运行状态
            Watch(Account, state => state.IsRunning);
        }
    }

    private void Settings()
    {
        Navigation.NavigateTo($"/account/{Account.Id}");
    }

    private Task Open()
    {
        // Only opening the window checks Disabled; the other handlers ignore it.
        if (Disabled)
            return Task.CompletedTask;

        return Account.OpenWindowAsync().IgnoreException();
    }

    private Task UnlockAsync()
    {
        // With no lockout, no dialog appears and an already completed task is returned.
        if (!Account.IsAnyLockout())
            return Task.CompletedTask;

        // LockoutEnd is formatted as HH:mm:ss, so the description shows the time of day without
        // the date.
        return DialogService.ConfirmAsync("账号锁定", new()
        {
            Action = () => Account.UnlockAsync(),
            ConfirmLabel = "解除锁定",
            ConfirmIcon = new Size20.LockOpen(),
            Description = $"账号 {Account.ToDisplayName()} 因触发风控锁定，原因：{Account.LockoutReason.ToDisplayText()}，解锁时间：{Account.LockoutEnd:HH:mm:ss}",
            Danger = true
        });
    }

    /// <summary>
    /// Despite the Async suffix this is void and does not await the task it starts.
    /// </summary>
    private void RefreshAsync()
    {
        Account.ExecuteLoginStatusRefreshTask();
    }

    private void AuthorizeAsync()
    {
        Account.ExecuteApiAuthorizeTask();
    }

    private void LoginAsync()
    {
        Account.ExecuteLoginTask();
    }

    private Task Delete()
    {
        return DialogService.ConfirmDeleteAsync(Localizer["mtx:action.browser.delete"],
            Localizer.GetString("mtx:action.browser.delete.help--name", Account.ToDisplayName()),
            Localizer["action.delete"], () => Account.DeleteAsync());
    }

    private Task Reset()
    {
        if (Device is null)
            return Task.CompletedTask;

        return DialogService.ConfirmAsync(Localizer["mtx:action.browser.reset"], new()
        {
            Action = () => Device.ResetEnvironmentAsync(),
            ConfirmLabel = Localizer["action.reset"],
            ConfirmIcon = new Size20.ArrowReset(),
            Description = Localizer.GetString("mtx:action.browser.reset.help--name", Account.ToDisplayName()),
            Danger = true
        });
    }

    private async Task ExportEnv()
    {
        if (Device is null)
            return;

        // The path returned by the export is shown in the toast; if the export throws, the
        // exception propagates and no toast is shown.
        var path = await State.ExportBrowserAsync(Device);
        await DialogService.ToastSuccessAsync($"已导出到 {path}");
    }

    private Task ImportCookie()
    {
        return DialogService.ShowBrowserImportCookieDialogAsync($"{Localizer["action.import"]} Cookie", Device!);
    }

    private Task ExportCookie()
    {
        return DialogService.ShowBrowserExportCookieDialogAsync("Cookies", Device!);
    }

    /// <summary>
    /// Resetting the account's task status dismisses the error shown on the card.
    /// </summary>
    private void CloseError()
    {
        Account.ResetTaskStatus();
    }
}
