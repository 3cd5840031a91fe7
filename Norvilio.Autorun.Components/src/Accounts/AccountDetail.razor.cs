/*
 * Shows a detail page for one account at /account/{Id}. It resolves the route Id against the
 * accounts held in MatrixState, then renders a toolbar, a header with avatar and login status, and
 * a tabbed body. OnInitialized matches the account by numeric OmniId or by Guid and hands a
 * selector to Watch, whose callback assigns the match to the Account field. BuildRenderTree reads
 * that field and renders nothing while it is null. Toolbar buttons call handlers that act on
 * Account or navigate away, and the tab strip's change callback sets _tabId, which picks the body
 * view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Norvilio.Components;
using Norvilio.Components.Dialogs;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Lantern;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;
using SourceGeneration.ChangeTracking;
using AvatarSize = Norvilio.Components.Size;
using FilledIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Filled;

namespace Norvilio.Autorun.Components.Accounts;

[Authorize]
[Route("/account/{Id}")]
[Layout(typeof(Layouts.MainLayout))]
public partial class AccountDetail : StateComponentBase
{
    [Inject] private ILanternApp App { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private AuthState Auth { get; set; } = null!;
    [Inject] private MatrixState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
    [Parameter] public string? Id { get; set; }
    private MatrixAccount? Account;
    /// <summary>
    /// Computed on each read from Account.IsRunning. With no account it is false, so it only locks
    /// buttons while a resolved account is running.
    /// </summary>
    private bool IsProcessing => Account?.IsRunning ?? false;
    /// <summary>
    /// Set only in OnInitialized. It is true when the account's platform has no available
    /// subscription for the current user, and together with IsProcessing it disables the export,
    /// sign-in and refresh buttons.
    /// </summary>
    private bool Unavailable;

    protected override void OnInitialized()
    {
        // The long parse runs first, so a purely numeric Id such as "12345" is matched against
        // OmniId 12345. Text in Guid form cannot parse as long and falls through to the Id match.
        // An Id matching neither leaves Account null and the page empty.
        if (long.TryParse(Id, out var omniId))
        {
            // FirstOrDefault yields null when no account has that OmniId, so the callback can set
            // Account to null.
            Watch(State, x => x.Accounts.FirstOrDefault(c => c.OmniId == omniId), x => Account = x,
                changeTrackingScope: ChangeTrackingScope.Cascading);
        }
        else if (Guid.TryParse(Id, out var id))
        {
            Watch(State, x => x.Accounts.FirstOrDefault(c => c.Id == id), x => Account = x,
                changeTrackingScope: ChangeTrackingScope.Cascading);
        }
       
        // Evaluated only here, from whatever Account holds once Watch has been registered. If
        // Account is still null at this point, Unavailable stays false and this code does not
        // recompute it.
        Unavailable = Account != null && !Auth.User.HasAvailableSubscription(Account.Platform.Id);
    }

    /// <summary>
    /// Starts at "settings" so the account info view renders before the tab strip reports any
    /// change. It must match one of the tab ids passed to AddTab.
    /// </summary>
    private string _tabId = "settings";
    private void TabChanged(string tabId) => _tabId = tabId; 

    private void Login()
    {
        Account?.ExecuteLoginTask();
    }

    private void Refresh()
    {
        Account?.ExecuteLoginStatusRefreshTask();
    }

    /// <summary>
    /// Returns without a dialog when no account is resolved. Otherwise it opens a delete
    /// confirmation naming the account by its display name and passes OnDeleteConfirmedAsync as the
    /// confirm action.
    /// </summary>
    private async void Delete()
    {
        if (Account is null)
        {
            return;
        }

        await DialogService.ConfirmDeleteAsync(Localizer["mtx:action.browser.delete"], Localizer.GetString("mtx:action.browser.delete.help--name", Account.ToDisplayName()), Localizer["action.delete"], OnDeleteConfirmedAsync);
    }

    /// <summary>
    /// Deletes the account and goes back to the account list, where it no longer shows.
    /// </summary>
    private async Task OnDeleteConfirmedAsync()
    {
        if (Account != null)
            await Account.DeleteAsync();
        // Runs whether or not Account was still set when confirmation arrived.
        Back();
    }

    private Task Open()
    {
        // With no browser there is nothing to open, and a completed task lets the button's
        // callback finish at once.
        if (Account?.Browser is null)
        {
            return Task.CompletedTask;
        }

        return Account.OpenWindowAsync()!;
    }

    private void Back()
    {
        Navigation.NavigateTo("/account");
    }

    private void Post()
    {
        if (Account is null)
        {
            return;
        }

        // The raw route Id is forwarded, so it keeps whatever form, OmniId or Guid, the page was
        // opened with.
        Navigation.NavigateTo($"/post/publish?accountId={Id}");
    }

    private async Task ExportEnv()
    {
        if (Account?.Browser is null)
            return;

        // The path returned by State is shown to the user in a success toast.
        var path = await State.ExportBrowserAsync(Account.Browser);
        await Norvilio.Components.Dialogs.IDialogServiceExtensions.ToastSuccessAsync(DialogService, $"已导出到 {path}");
    }

    private Task ExportCookie()
    {
        if (Account?.Browser is null)
        {
            return Task.CompletedTask;
        }

        return DialogService.ShowBrowserExportCookieDialogAsync("Cookies", Account.Browser);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Nothing renders until an account is resolved, so every later step can dereference
        // Account without further null checks.
        if (Account is null)
        {
            return;
        }

        // Wraps a plain string as a RenderFragment, which is needed where a parameter such as
        // ChildContent or a tooltip body expects a fragment rather than text.
        RenderFragment Text(string text) => b => b.AddContent(0, text);

        void AddToolbarButton(int sequence, bool? disabled, EventCallback<MouseEventArgs> onClick, Icon icon, string text)
        {
            // Each call opens its own region, so the helper's inner sequence numbers 0 to 5
            // restart in a fresh scope and do not collide with the caller's numbers. The region
            // sequence passed in (5, 13, 14 and so on) must stay unique and fixed per call site
            // for render diffing.
            __builder.OpenRegion(sequence);
            __builder.OpenComponent<FluentButton>(0);
            // A null disabled leaves the Disabled parameter unset, so the button keeps its default
            // enabled state. Back and Open are added this way.
            if (disabled is not null)
            {
                __builder.AddComponentParameter(1, "Disabled", disabled.Value);
            }
            __builder.AddComponentParameter(2, "OnClick", onClick);
            __builder.AddComponentParameter(3, "Appearance", ButtonAppearance.Subtle);
            __builder.AddComponentParameter(4, "IconStart", icon);
            __builder.AddComponentParameter(5, "ChildContent", Text(text));
            __builder.CloseComponent();
            __builder.CloseRegion();
        }

        void AddTab(RenderTreeBuilder builder, int sequence, string header, string id)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FluentTab>(0);
            builder.AddComponentParameter(1, "Header", header);
            builder.AddComponentParameter(2, "HeaderClass", "text-base");
            builder.AddComponentParameter(3, "Class", "h-full");
            builder.AddComponentParameter(4, "Id", id);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // True when either the subscription is unavailable or the account is running. Delete is
        // disabled only by IsProcessing, while Back and Open ignore both conditions.
        var locked = Unavailable || IsProcessing;

        __builder.AddMarkupContent(0, "<style>\n    .account-tabs fluent-tab {\n        height: 50px;\n    }\n</style>\n");

        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "flex flex-col w-full h-full");

        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "flex shrink-0 h-12 px-4 items-center justify-between gap-1 w-full");
        AddToolbarButton(5, null, EventCallback.Factory.Create<MouseEventArgs>(this, Back), new Size20.ArrowLeft(), Localizer["action.back.list"]);

        __builder.OpenComponent<FluentSpacer>(6);
        __builder.CloseComponent();

        // Built inline rather than through AddToolbarButton because it needs a Color parameter and
        // an error-colored icon placed in the start slot.
        __builder.OpenComponent<FluentButton>(7);
        __builder.AddComponentParameter(8, "Disabled", IsProcessing);
        __builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
        __builder.AddComponentParameter(10, "Appearance", ButtonAppearance.Subtle);
        __builder.AddComponentParameter(11, "Color", "var(--color-error)");
        __builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FluentIcon<Size20.Delete>>(0);
            content.AddComponentParameter(1, "Value", new Size20.Delete());
            content.AddComponentParameter(2, "Color", Color.Error);
            content.AddComponentParameter(3, "Slot", "start");
            content.CloseComponent();
            content.AddContent(4, Localizer["action.delete"].Value);
        }));
        __builder.CloseComponent();

        AddToolbarButton(13, locked, EventCallback.Factory.Create<MouseEventArgs>(this, ExportCookie), new Size20.Cookies(), "导出 Cookie");
        AddToolbarButton(14, locked, EventCallback.Factory.Create<MouseEventArgs>(this, ExportEnv), new Size20.TabDesktopCopy(), "导出环境");
        AddToolbarButton(15, locked, EventCallback.Factory.Create<MouseEventArgs>(this, Login), new Size20.ShieldPerson(), Localizer["action.signin"]);
        AddToolbarButton(16, locked, EventCallback.Factory.Create<MouseEventArgs>(this, Refresh), new Size20.PersonSync(), Localizer["action.refresh"]);

        if (Account.Browser is not null)
        {
            AddToolbarButton(17, null, EventCallback.Factory.Create<MouseEventArgs>(this, Open), new Size20.Open(), Localizer["mtx:action.open.in_browser"]);
        }
        __builder.CloseElement();

        __builder.OpenElement(18, "div");
        __builder.AddAttribute(19, "class", "flex px-6 w-full justify-between gap-3 py-2");
        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", "flex gap-4");

        __builder.OpenComponent<AccountAvatar>(22);
        __builder.AddComponentParameter(23, "Url", Account.GetAvatarUrl());
        __builder.AddComponentParameter(24, "PlatformId", (Norvilio.SocialSdk.SocialPlatformId?)Account.Platform.Id);
        __builder.AddComponentParameter(25, "Size", AvatarSize.Large);
        __builder.CloseComponent();

        __builder.OpenElement(26, "div");
        __builder.AddAttribute(27, "class", "flex w-full flex-col gap-1 select-text");
        __builder.OpenElement(28, "div");
        __builder.AddAttribute(29, "class", "flex items-center gap-3");

        __builder.OpenElement(30, "div");
        __builder.AddAttribute(31, "class", "font-semibold text-xl select-text");
        __builder.AddContent(32, Account.ToDisplayName());
        __builder.CloseElement();

        __builder.OpenElement(33, "div");
        __builder.AddAttribute(34, "class", "flex items-center gap-2");
        // Only the LoggedIn and Suspended statuses get an icon and tooltip. Any other status
        // leaves this container empty.
        if (Account.LoginStatus == Norvilio.SocialSdk.SocialLoginStatus.LoggedIn)
        {
            // Joins a fixed prefix with the account id so the tooltip's Anchor can point at this
            // icon's element id. The suspended branch uses a different prefix.
            var anchor = "t-bl-d-" + Account.Id;
            __builder.OpenComponent<FluentIcon<FilledIcons.Size20.PersonAvailable>>(35);
            __builder.AddAttribute(36, "id", anchor);
            __builder.AddAttribute(37, "style", "width:18px;min-width:17px;");
            __builder.AddComponentParameter(38, "Color", Color.Info);
            __builder.AddComponentParameter(39, "Value", new FilledIcons.Size20.PersonAvailable());
            __builder.CloseComponent();

            __builder.OpenComponent<FluentTooltip>(40);
            __builder.AddComponentParameter(41, "Anchor", anchor);
            __builder.AddComponentParameter(42, "ChildContent", Text(Localizer["mtx:label.browser.loggedin"]));
            __builder.CloseComponent();
        }
        else if (Account.LoginStatus == Norvilio.SocialSdk.SocialLoginStatus.Suspended)
        {
            var anchor = "t-bs-d-" + Account.Id;
            __builder.OpenComponent<FluentIcon<Size20.PersonWarning>>(43);
            __builder.AddAttribute(44, "id", anchor);
            __builder.AddAttribute(45, "style", "width:17px;min-width:17px;");
            __builder.AddComponentParameter(46, "Color", Color.Error);
            __builder.AddComponentParameter(47, "Value", new Size20.PersonWarning());
            __builder.CloseComponent();

            __builder.OpenComponent<FluentTooltip>(48);
            __builder.AddComponentParameter(49, "Anchor", anchor);
            __builder.AddComponentParameter(50, "ChildContent", Text(Localizer["mtx:status.account.suspended"]));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.OpenElement(51, "div");
        __builder.AddAttribute(52, "class", "text-sm text-muted select-text");
        // A null Username adds nothing after the separator. Platform "X" with Username "bob" shows
        // "X  @bob", while without a username it shows "X" followed by two spaces.
        __builder.AddContent(53, Account.Platform.Name + "  " + (Account.Username is null ? null : $"@{Account.Username}"));
        __builder.CloseElement();

        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.OpenElement(54, "div");
        __builder.AddAttribute(55, "class", "account-tabs px-6 w-full");
        __builder.OpenComponent<FluentTabs>(56);
        __builder.AddComponentParameter(57, "Class", "-mx-[10px]");
        __builder.AddComponentParameter(58, "Size", TabsSize.Large);
        // Only the tab change is reported back. TabChanged updates _tabId, and the next render
        // swaps the body view.
        __builder.AddComponentParameter(59, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, TabChanged));
        __builder.AddComponentParameter(60, "ChildContent", (RenderFragment)(tabs =>
        {
            AddTab(tabs, 0, "账号信息", "settings");
            AddTab(tabs, 1, Localizer["mtx:label.tasks.log"], "log");
            AddTab(tabs, 2, "风控记录", "risk");
        }));
        __builder.CloseComponent();
        __builder.CloseElement();

        __builder.AddMarkupContent(61, "<div class=\"border-b-1 border-gray-200\"></div>");

        __builder.OpenElement(62, "div");
        __builder.AddAttribute(63, "class", "px-6 flex flex-col h-full w-full scroll-container");
        // Any tab id other than "settings" or "log" falls to the last branch, so both "risk" and
        // any unexpected id render the risk data view.
        if (_tabId == "settings")
        {
            __builder.OpenComponent<AccountInfoView>(64);
            __builder.AddComponentParameter(65, "Class", "w-full pt-6 pb-6");
            __builder.AddComponentParameter(66, "Style", "max-width:1200px;height:fit-content;flex-direction:row");
            __builder.AddComponentParameter(67, "Account", Account);
            __builder.CloseComponent();
        }
        else if (_tabId == "log")
        {
            __builder.OpenComponent<Norvilio.MatrixFramework.Components.Tasks.TaskLogView>(68);
            __builder.AddComponentParameter(69, "Class", "w-full pt-3");
            // The log view receives only the account id, while the other two views receive the
            // whole account object.
            __builder.AddComponentParameter(70, "AccountId", Account.Id);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<AccountRiskDataView>(71);
            __builder.AddComponentParameter(72, "Account", Account);
            __builder.CloseComponent();
        }
        __builder.CloseElement();

        __builder.CloseElement();
    }
}
