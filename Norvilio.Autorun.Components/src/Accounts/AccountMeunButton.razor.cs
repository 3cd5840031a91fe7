/*
 * Backs an account menu button: each handler either opens a dialog or creates an account directly,
 * using the injected dialog service, shared account state and localizer. On initialization it
 * watches the signed-in user and rebuilds the subscription list, from which AnySubscribed is
 * derived. The per-platform Create stores a new account in shared state before opening its window.
 */
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Components;
using Norvilio.MatrixFramework.Components.Accounts;
using Norvilio.Notifications;
using Norvilio.Components;
using Norvilio.SocialSdk;
using Lantern;
using Lantern.Commands;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ActionDispatcher;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Accounts;

public partial class AccountMeunButton: StateComponentBase
{
    [Inject] private ActionInvoker ActionInvoker { get; set; }
    
    [Inject] private ILanternApp App { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] MatrixState State { get; set; }
    [Inject] private AuthState Auth { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; }

    /// <summary>
    /// Starts empty, so AnySubscribed is false until the watch callback assigns a list.
    /// </summary>
    List<UserSubscriptionItem> Subscriptions = [];
    
    /// <summary>
    /// True only if some subscription is available and not for the Website platform; a list holding
    /// just an available Website subscription gives false.
    /// </summary>
    bool AnySubscribed => Subscriptions.Any(x => x.Avaiable && x.Platform.Id != SocialPlatformId.Website);

    protected override void OnInitialized()
    {
        // The second lambda selects the watched user; the callback replaces Subscriptions
        // wholesale rather than editing it.
        base.Watch(Auth, x => x.User, x =>
            {
                Subscriptions = x.GetSubscriptions(1);
            }
        );
    }

    Task CreateBlank()
    {
        return DialogService.ShowBrowserCreateDialogAsync(Localizer["mtx:action.browser.add"]);
    }

    /// <summary>
    /// Adds an account of the platform in an environment of its own and opens it to sign in.
    /// </summary>
    async Task Create(SocialPlatform platform)
    {
        var account = new MatrixAccount { Platform = platform };
        // Awaited before opening the window, so the account is already held in state when its
        // window starts.
        await State.AddAccountsAsync([account]);
        await account.OpenWindowAsync();
    }

    /// <summary>
    /// This parameterless overload imports a browser environment, while the overload below imports
    /// an account for one platform.
    /// </summary>
    Task Import() => DialogService.ShowDialogAsync<Norvilio.MatrixFramework.Components.Browser.BrowserImportDialog>(options =>
    {
        options.Header.Title = Localizer["mtx:action.browser.import"];
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "600px";
    });

    Task Import(SocialPlatform platform) => DialogService.ShowDialogAsync<AccountImportDialog>(options =>
    {
        // The platform name is appended in parentheses to the localized title.
        options.Header.Title = $"{Localizer["mtx:action.account.import"]} ({platform.Name})";
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "600px";
        // Keyed with nameof, so renaming the dialog's Content property keeps this parameter bound.
        options.Parameters.Add(nameof(AccountImportDialog.Content), platform);
    });

    Task CreateVisturlAccount()
    {
        return DialogService.ShowDialogAsync<VirtualAccountCreateDialog>(options =>
        {
            options.Header.Title = "创建虚拟账号";
            options.Header.CloseAction.Visible = true;
            options.Modal = true;
            options.Width = "680px";
        });
    }
}
