/*
 * Runs an account list page that reads the user's subscribed platforms and keeps a filtered,
 * sorted copy of the accounts held in the shared MatrixState. It also opens dialogs for batch
 * work. A Watch on State.Accounts calls Filter, and so does each change of filter condition,
 * search text or sort, so FilterItems is rebuilt from the current state each time. Delete, Refresh
 * and ExportEnv first show a selection dialog. They act only when the result is not cancelled and
 * its value is a list of the expected type. The other actions only open a dialog or confirmation
 * and leave the work to it.
 */
using System.Collections.Immutable;
using System.Net.Http.Json;
using System.Reflection.Metadata;
using Norvilio.Components;
using Norvilio.Components.Dialogs;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Automation.Spring;
using Norvilio.MatrixFramework.Imagination;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Web.Dy;
using Norvilio.SocialSdk.Web.Dy.Protocol;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.JSInterop;
using Norvilio.MatrixFramework.Components.Tags;
using Norvilio.MatrixFramework.Components.Browser;
using System.Linq;
using System.IO.Compression;
using Norvilio.MatrixFramework.Posting;
using Norvilio.Components.Hybrid;
using Norvilio.MatrixFramework.Components;
using Welrevel.Extensions.Blazor;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Accounts;

public partial class Account : StateComponentBase
{
    [Inject]
    ActionInvoker ActionInvoker { get; set; } = default!;
    [Inject]
    ILanternApp App { get; set; } = default!;
    [Inject]
    IDialogService DialogService { get; set; } = default!;
    [Inject]
    AuthState Auth { get; set; } = default!;
    [Inject]
    MatrixTaskScheduler TaskScheduler { get; set; } = default!;
    [Inject]
    MatrixState State { get; set; } = default!;
    [Inject]
    NavigationManager Navigation { get; set; } = default!;
    [Inject]
    IStringLocalizer Localizer { get; set; } = default!;
    /// <summary>
    /// Holds the latest sequence reported by the Watch callback, but Filter builds its query from
    /// State.Accounts rather than from this property.
    /// </summary>
    IEnumerable<MatrixAccount> Items { get; set; } = Array.Empty<MatrixAccount>();
    List<MatrixAccount> FilterItems { get; set; } = [];
    /// <summary>
    /// Holds the ids of the platforms whose subscription grants MatrixSocialSimulate. It is filled
    /// once in OnInitialized and drives Disabled.
    /// </summary>
    HashSet<SocialPlatformId> PlatformSubscribed { get; set; } = [];
    string? SearchText;
    /// <summary>
    /// Until a sort is picked this holds the enum's default value. Filter treats that as ascending
    /// unless the default is CreatedAtDesc.
    /// </summary>
    SortProperty SelectedSort;
    bool Disabled;
    AccountFilterCondition Condition;
    protected override void OnInitialized()
    {
        // Building a HashSet collapses duplicate platform ids, so Count is the number of distinct
        // subscribed platforms.
        PlatformSubscribed = Auth.User
            .GetSubscribedPlatforms(Norvilio.Identity.ServiceCapabilities.MatrixSocialSimulate)
            .Select(x => x.Id)
            .ToHashSet();
        // With no subscribed platform the page is disabled, and each card is disabled when its
        // platform is not subscribed.
        Disabled = PlatformSubscribed.Count == 0;
        // The stored condition is restored before Watch is registered, so any Filter run that the
        // watch triggers already uses it.
        Condition = State.FilterCondition;
        // Re-filters whenever the account list in State changes, so the grid follows additions and
        // removals.
        Watch(State, x => x.Accounts, x =>
        {
            Items = x;
            Filter();
        });
    }

    void OnConditionChanged(AccountFilterCondition condition)
    {
        Condition = condition;
        // Storing the condition in State lets OnInitialized restore the same filter when the page
        // is created again.
        State.FilterCondition = condition;
        Filter();
    }
    void OnSearchTextChanged(string? text)
    {
        // Trimming means whitespace-only input clears the search, since Filter skips blank text.
        SearchText = text?.Trim();
        Filter();
    }
    void OnSelectedSortChanged(SortProperty sort)
    {
        SelectedSort = sort;
        Filter();
    }
    void Filter()
    {
        // Copies State.Accounts into an array so the deferred query below runs over a fixed
        // snapshot when ToList is called. FilterItems is replaced as a new list each time, never
        // edited in place.
        var query = State.Accounts.ToArray().AsEnumerable();
        // Each active criterion adds another Where, so the criteria combine with AND. For example,
        // Running set together with a PlatformId keeps only running accounts on that one platform.
        // A null criterion adds no restriction.
        if (Condition.Running)
        {
            query = query.Where(x => x.IsRunning);
        }
        // The lambdas read Condition and SearchText only when ToList runs, but that happens later
        // in this same method, so they see the values set on entry.
        if (Condition.PlatformId != null)
        {
            query = query.Where(x => x.Platform.Id == Condition.PlatformId.Value);
        }
        if (Condition.LoginStatus != null)
        {
            query = query.Where(x => x.LoginStatus == Condition.LoginStatus.Value);
        }
        if (Condition.WeightLevel != null)
        {
            query = query.Where(x => x.WeightLevel == Condition.WeightLevel.Value);
        }
        // The tag filter applies only when a tag is set, and it matches on tag Id, not on the tag
        // instance.
        if (Condition.Tag is { Id: var tagId })
        {
            query = query.Where(x => x.Tags.Any(y => y.Id == tagId));
        }
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            // Accounts with a null Name never match a search, because "== true" turns a null
            // result into false.
            query = query.Where(x => x.Name?.Contains(SearchText!, StringComparison.OrdinalIgnoreCase) == true);
        }
        // Only 新建优先 sorts newest first; every other SortProperty value sorts by CreatedAt
        // ascending.
        if (SelectedSort == SortProperty.CreatedAtDesc)
        {
            // ToList is where the whole chain of Where clauses and the ordering actually runs
            // against the snapshot.
            FilterItems = query.OrderByDescending(x => x.CreatedAt).ToList();
        }
        else
        {
            FilterItems = query.OrderBy(x => x.CreatedAt).ToList();
        }
    }
    /// <summary>
    /// Opens the batch edit dialog with a fixed title. The dialog's result is not read here.
    /// </summary>
    Task EditTag() => DialogService.ShowDialogAsync<AccountBatchEditDialog>(options =>
    {
        options.Header.Title = "批量设置";
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "1000px";
        // The batch dialog starts from the current filter and search, but not the running flag or
        // the sort order.
        options.Parameters.Add(nameof(AccountBatchEditDialog.Content), new AccountSelectDialogOptions
        {
            PlatformId = Condition.PlatformId,
            LoginStatus = Condition.LoginStatus,
            WeightLevel = Condition.WeightLevel,
            Tag = Condition.Tag,
            SearchText = SearchText
        });
    });
    /// <summary>
    /// State.ClearBrowserCacheAsync is not called directly; it is handed to the confirmation dialog
    /// as its Action, flagged as a danger operation.
    /// </summary>
    Task Clear()
    {
        return DialogService.ConfirmAsync(Localizer["mtx:action.browser.clear"]!, new ConfirmDialogOptions
        {
            Action = () => State.ClearBrowserCacheAsync(),
            ConfirmLabel = Localizer["mtx:action.browser.clear"],
            ConfirmIcon = new ArrowReset(),
            Description = Localizer["mtx:action.browser.clear.help"],
            Danger = true
        });
    }
    Task ManageTag() => DialogService.ShowDialogAsync<TagEditDialog>(options =>
    {
        options.Header.Title = Localizer["mtx:label.tag.manage"]!;
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "800px";
        options.Parameters.Add(nameof(TagEditDialog.Content), MatrixTagType.Account);
    });
    /// <summary>
    /// Shared by Delete and Refresh. It returns the raw DialogResult, so each caller checks
    /// Cancelled and the value type itself.
    /// </summary>
    Task<DialogResult> ShowAccountsDialogAsync(string title, AccountSelectDialogOptions content) =>
        DialogService.ShowDialogAsync<AccountMultipleSelectDialog>(options =>
        {
            options.Header.Title = title;
            options.Header.CloseAction.Visible = true;
            options.Modal = true;
            options.Width = "1000px";
            options.Parameters.Add(nameof(AccountMultipleSelectDialog.Content), content);
        });
    /// <summary>
    /// Unlike Refresh, this sets SubscribeRequired to false and asks for a danger label plus a
    /// two-step confirmation text. It seeds the selection with PlatformId, Tag and SearchText, but
    /// not with LoginStatus or WeightLevel.
    /// </summary>
    async Task Delete()
    {
        var result = await ShowAccountsDialogAsync(Localizer["action.delete"], new AccountSelectDialogOptions
        {
            SubscribeRequired = false,
            DangerOperation = true,
            ConfirmLabel = Localizer["action.delete"],
            TwoStepConfirmation = "账号的浏览器环境及其数据将一并删除，且无法恢复",
            PlatformId = Condition.PlatformId,
            Tag = Condition.Tag,
            SearchText = SearchText
        });
        if (!result.Cancelled && result.Value is List<MatrixAccount> accounts)
        {
            // Deletes run one after another. If one DeleteAsync throws, the accounts after it in
            // the list are not deleted.
            foreach (var account in accounts)
                await account.DeleteAsync();
        }
    }
    async Task Refresh()
    {
        // Seeds the selection only with PlatformId and Tag, so the search text and the other
        // criteria do not carry over into this dialog.
        var result = await ShowAccountsDialogAsync(Localizer["action.refresh"], new AccountSelectDialogOptions
        {
            ConfirmLabel = Localizer["action.refresh"],
            PlatformId = Condition.PlatformId,
            Tag = Condition.Tag
        });
        if (!result.Cancelled && result.Value is List<MatrixAccount> accounts)
        {
            // Called once per selected account, and nothing is awaited in this loop, so the method
            // does not wait for any refresh to finish.
            foreach (var account in accounts)
                account.ExecuteLoginStatusRefreshTask();
        }
    }
    Task Login() => DialogService.ShowDialogAsync<Browser.BrowserLoginBatchDialog>(options =>
    {
        options.Header.Title = Localizer["action.signin"]!;
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "1000px";
        // Starts the selection at accounts with Initial login status and disables changing that
        // status in the dialog.
        options.Parameters.Add(nameof(Browser.BrowserLoginBatchDialog.Content), new AccountSelectDialogOptions
        {
            LoginStatus = SocialLoginStatus.Initial,
            DisableLoginStatusSelect = true
        });
    });
    /// <summary>
    /// No parameters are passed, so the dialog starts without the page's filter or search.
    /// </summary>
    Task UpdateProfile() => DialogService.ShowDialogAsync<Tasks.UpdateProfileDialog>(options =>
    {
        options.Header.Title = "昵称&简介";
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "1000px";
    });
    Task UpdateAvatar() => DialogService.ShowDialogAsync<Tasks.UpdateAvatarDialog>(options =>
    {
        options.Header.Title = "头像";
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "1000px";
    });
    /// <summary>
    /// Exports the picked environments to the exports folder.
    /// </summary>
    async Task ExportEnv()
    {
        var result = await DialogService.ShowDialogAsync<Browser.BrowserMultipleSelectDialog>(options =>
        {
            options.Header.Title = Localizer["mtx:action.browser.export"]!;
            options.Header.CloseAction.Visible = true;
            options.Modal = true;
            options.Width = "1000px";
        });
        // The Count check means that an empty selection exports nothing and shows no toast.
        if (!result.Cancelled && result.Value is List<Norvilio.MatrixFramework.Browser.MatrixBrowser> browsers && browsers.Count > 0)
        {
            // Each export is awaited in turn. If one throws, the later ones and the success toast
            // are skipped.
            foreach (var browser in browsers)
                await State.ExportBrowserAsync(browser);
            // The toast reports the number selected, which equals the number exported only when
            // every call above returned normally.
            await DialogService.ToastSuccessAsync($"已导出 {browsers.Count} 个环境到 {State.ExportDirectory}");
        }
    }
    /// <summary>
    /// Opens the import dialog. Any accounts it adds reach this page through the Watch on
    /// State.Accounts, not through a result read here.
    /// </summary>
    Task Import() => DialogService.ShowDialogAsync<BrowserImportDialog>(options =>
    {
        options.Header.Title = Localizer["mtx:action.browser.import"]!;
        options.Header.CloseAction.Visible = true;
        options.Modal = true;
        options.Width = "600px";
    });
    /// <summary>
    /// Unlike the other dialogs here, this one does not make the header close action visible.
    /// </summary>
    Task ManageEnv() => DialogService.ShowDialogAsync<BrowserManageDialog>(options =>
    {
        options.Header.Title = Localizer["mtx:label.matrix.settings"]!;
        options.Modal = true;
        options.Width = "720px";
    });
}
