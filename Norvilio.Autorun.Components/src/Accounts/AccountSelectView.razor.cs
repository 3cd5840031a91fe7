/*
 * Lists social-media accounts from the shared account state, narrows them with filters for
 * platform, weight level, tag, login status and search text, and keeps a two-way-bound list of the
 * accounts the user has picked. OnInitialized builds the platform choices and the account pool
 * from the signed-in user's subscriptions, turns the incoming parameters into filter state and
 * runs Filter once. Each filter handler stores its new value and calls Filter again, which
 * rebuilds FilterItems and SelectedFilterItems. Every change to SelectedItems is made in place and
 * then reported through SelectedItemsChanged.
 */
using System.Collections.Immutable;
using Norvilio.Identity;
using Norvilio.Identity.Components;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Accounts;

public partial class AccountSelectView
{
    [Inject] private AuthState Auth { get; set; } = null!;
    [Inject] private MatrixState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    [Parameter] public List<MatrixAccount> SelectedItems { get; set; } = [];
    /// <summary>
    /// The picked accounts that also pass the current filters; Remove casts it to List, which is
    /// safe only because Filter always assigns a List and OnInitialized runs Filter first.
    /// </summary>
    private IEnumerable<MatrixAccount> SelectedFilterItems = [];

    /// <summary>
    /// Tab labels aligned with Subscriptions, shifted by one: entry 0 means no platform filter and
    /// entry i is Subscriptions[i - 1].
    /// </summary>
    private List<string> SubscriptionPlatforms = [];
    private List<UserSubscriptionItem> Subscriptions = [];

    [Parameter] public EventCallback<List<MatrixAccount>> SelectedItemsChanged { get; set; }
    [Parameter] public bool DisablePlatformSelect { get; set; }
    [Parameter] public bool ShowPlatformSelectAsTab { get; set; }
    [Parameter] public bool DisableLoginStatusSelect { get; set; }
    [Parameter] public bool HideVirturlSocial { get; set; }
    [Parameter] public SocialPlatformId? PlatformId { get; set; }
    [Parameter] public SocialLoginStatus? LoginStatus { get; set; }
    [Parameter] public MatrixAccountWeightLevel? WeightLevel { get; set; }
    [Parameter] public bool SubscribeRequired { get; set; }
    [Parameter] public MatrixTag? Tag { get; set; }
    [Parameter] public string? SearchText { get; set; }

    protected override void OnInitialized()
    {
        Subscriptions = Auth.User.GetSubscriptions(Auth.AppId);

        if (HideVirturlSocial)
        {
            Subscriptions = Subscriptions.Where(x => x.Platform.Id != SocialPlatformId.Virtual).ToList();
        }

        // The spread keeps label order identical to Subscriptions, which the index handler relies
        // on.
        SubscriptionPlatforms = ["全部", .. Subscriptions.Select(x => x.Platform.Name)];

        if (SubscribeRequired)
        {
            var platformSubscribed = Auth.User.GetSubscribedPlatforms().Select(x => x.Id).ToHashSet();

            // With SubscribeRequired, accounts on platforms the user has no subscription for never
            // enter the pool, whatever filter is chosen later.
            Accounts = State.Accounts.Where(x => platformSubscribed.Contains(x.Platform.Id)).ToList();
        }
        else
        {
            // Copies the shared list so Filter works on a snapshot of the state as it was at
            // start.
            Accounts = [.. State.Accounts];
        }

        if (PlatformId.HasValue)
        {
            SelectedPlatform = SocialPlatform.GetPlatform(PlatformId.Value);
        }

        if (LoginStatus.HasValue)
        {
            // Any status outside the four known ones selects index 1, the Initial filter; without
            // a LoginStatus parameter the index stays 0, so only logged-in accounts show at first.
            SelectedLoginStatusIndex = LoginStatus.Value switch
            {
                SocialLoginStatus.Logged => 0,
                SocialLoginStatus.Initial => 1,
                SocialLoginStatus.Suspended => 2,
                SocialLoginStatus.Verification => 3,
                _ => 1
            };
        }

        Filter();
    }

    private Task Remove(MatrixAccount item)
    {
        SelectedItems.Remove(item);

        // Keeps the visible selection in step so the removed account stops showing as selected
        // without waiting for Filter.
        if (SelectedFilterItems.Contains(item))
        {
            ((List<MatrixAccount>)SelectedFilterItems).Remove(item);
        }

        return SelectedItemsChanged.InvokeAsync(SelectedItems);
    }

    private bool? _selectAll;

    private Task OnSelectAll(bool? selectAll)
    {
        _selectAll = selectAll;

        // Selecting all adds only the accounts that are currently visible and keeps earlier picks
        // hidden by filters, while deselecting clears every pick, hidden ones included; null only
        // records the state.
        if (selectAll is true)
        {
            foreach (var account in FilterItems)
            {
                if (!SelectedItems.Contains(account))
                {
                    SelectedItems.Add(account);
                }
            }

            return SelectedItemsChanged.InvokeAsync(SelectedItems);
        }
        else if (selectAll is false)
        {
            if (SelectedItems.Count > 0)
            {
                SelectedItems.Clear();

                return SelectedItemsChanged.InvokeAsync(SelectedItems);
            }
        }

        return Task.CompletedTask;
    }

    private Task OnSelect((MatrixAccount Item, bool Selected) args)
    {
        // The parent is notified only when the list really changes, and an account cannot be added
        // twice.
        if (args.Selected)
        {
            if (!SelectedItems.Contains(args.Item))
            {
                SelectedItems.Add(args.Item);

                return SelectedItemsChanged.InvokeAsync(SelectedItems);
            }

            return Task.CompletedTask;
        }

        if (SelectedItems.Contains(args.Item))
        {
            SelectedItems.Remove(args.Item);

            return SelectedItemsChanged.InvokeAsync(SelectedItems);
        }

        return Task.CompletedTask;
    }

    private int SelectedPlatformIndex = 0;
    private SocialPlatform? SelectedPlatform;

    private void OnSelectedPlatformChanged(SocialPlatform? platform)
    {
        SelectedPlatform = platform;

        Filter();
    }

    private void OnSelectedPlatformChanged(int index)
    {
        SelectedPlatformIndex = index;
        // Example: index 2 picks Subscriptions[1].Platform, the platform behind label 2.
        SelectedPlatform = index == 0 ? null : Subscriptions[index - 1].Platform;

        Filter();
    }

    private void OnSelectedWeightLevelChanged(MatrixAccountWeightLevel? level)
    {
        WeightLevel = level;

        Filter();
    }

    private void OnSelectedTagChanged(MatrixTag? tag)
    {
        Tag = tag;

        Filter();
    }

    private void OnSearchTextChanged(string text)
    {
        SearchText = text;

        Filter();
    }

    private int SelectedLoginStatusIndex = 0;

    private void OnSelectedLoginStatusChanged(int index)
    {
        SelectedLoginStatusIndex = index;

        Filter();
    }

    private List<MatrixAccount> Accounts = [];
    private List<MatrixAccount> FilterItems = [];

    private void Filter()
    {
        // The predicates below are chained lazily and run once, when ToList materializes
        // FilterItems.
        IEnumerable<MatrixAccount> filter = Accounts;

        if (SelectedPlatform is not null)
        {
            filter = filter.Where(x => x.Platform.Id == SelectedPlatform.Id);
        }
        else if (HideVirturlSocial)
        {
            filter = filter.Where(x => x.Platform.Id != SocialPlatformId.Virtual);
        }

        if (WeightLevel.HasValue)
        {
            filter = filter.Where(x => x.WeightLevel == WeightLevel.Value);
        }

        if (Tag is not null)
        {
            // Tags match by Id, so a different MatrixTag instance with the same Id still matches.
            filter = filter.Where(x => x.Tags.Any(t => t.Id == Tag.Id));
        }

        // filter by login status
        if (SelectedLoginStatusIndex == 0)
        {
            filter = filter.Where(x => x.LoginStatus == SocialLoginStatus.Logged);
        }
        else if (SelectedLoginStatusIndex == 1)
        {
            filter = filter.Where(x => x.LoginStatus == SocialLoginStatus.Initial);
        }
        else if (SelectedLoginStatusIndex == 2)
        {
            filter = filter.Where(x => x.LoginStatus == SocialLoginStatus.Suspended);
        }
        else if (SelectedLoginStatusIndex == 3)
        {
            filter = filter.Where(x => x.LoginStatus == SocialLoginStatus.Verification);
        }

        // filter by search text
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            // Example: "  abc " becomes "abc" and matches any account whose name, username, remark
            // name or raw id contains it in any letter case; a null field never matches.
            var keywords = SearchText.Trim();

            filter = filter.Where(x =>
                x.Name?.Contains(keywords, StringComparison.OrdinalIgnoreCase) == true
                || x.Username?.Contains(keywords, StringComparison.OrdinalIgnoreCase) == true
                || x.RemarkName?.Contains(keywords, StringComparison.OrdinalIgnoreCase) == true
                || x.RawId?.Contains(keywords, StringComparison.OrdinalIgnoreCase) == true);
        }

        FilterItems = filter.OrderByDescending(x => x.CreatedAt).ToList(); // 过滤并反排序 (倒序)

        // 反向筛选
        var selected = new List<MatrixAccount>();
        // Walks SelectedItems rather than FilterItems, so the visible selection keeps the user's
        // picking order.
        foreach (var item in SelectedItems)
        {
            if (FilterItems.Contains(item))
            {
                selected.Add(item);
            }
        }
        SelectedFilterItems = selected;

    }
}
