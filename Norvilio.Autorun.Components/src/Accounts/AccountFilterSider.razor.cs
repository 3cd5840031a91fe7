/*
 * Drives a sidebar that filters accounts by platform, login status, weight level, running state
 * and tag, and shows how many accounts match each option. OnInitialized copies the incoming
 * Condition into private fields, seeds the platform counts, and watches Matrix so that account or
 * tag changes refresh the numbers. Each toggle handler updates its own field, recomputes counts
 * through RefreshCount, and raises ConditionChanged with a new condition built from all five
 * fields, so the parent gets the whole filter rather than only the part that changed.
 */
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Accounts;

public partial class AccountFilterSider : StateComponentBase
{
    #region Condition

    [Parameter]
    public AccountFilterCondition Condition { get; set; }

    [Parameter]
    public EventCallback<AccountFilterCondition> ConditionChanged { get; set; }

    #endregion

    /// <summary>
    /// Working copies of the filter; for the nullable ones, null means that dimension is not
    /// restricted.
    /// </summary>
    private SocialLoginStatus? LoginStatus;

    private SocialPlatformId? PlatformId;

    private MatrixTag? Tag;

    private bool ExpandPlatform = true;

    private bool ExpandLoginStatus = true;

    /// <summary>
    /// Running and LoginStatus exclude each other: RunningChanged clears LoginStatus, and
    /// LoginStatusChanged clears Running.
    /// </summary>
    private bool Running;

    private int RunningCount; // 左侧「运行中」筛选项后的计数

    private bool ExpandWeightLevel = false; // 权重筛选折叠状态（默认收起，避免占用侧边栏空间）

    private MatrixAccountWeightLevel? WeightLevel; // 当前权重筛选选择（null = 不限）

    private Dictionary<MatrixAccountWeightLevel, int> WeightLevelCounts = new(); // 每个权重等级下的账号数量计数

    private bool ExpandTag = false;

    /// <summary>
    /// Reloaded from Matrix whenever its Tags change; RefreshCount does not touch it.
    /// </summary>
    private List<MatrixTagAssociation> TagCounts = new();

    /// <summary>权重筛选可选项</summary>
    private static readonly MatrixAccountWeightLevel[] AllLevels =
    {
        MatrixAccountWeightLevel.Unknown,
        MatrixAccountWeightLevel.Low,
        MatrixAccountWeightLevel.Medium,
        MatrixAccountWeightLevel.High,
        MatrixAccountWeightLevel.Core,
        MatrixAccountWeightLevel.Trusted,
        MatrixAccountWeightLevel.Verified,
        MatrixAccountWeightLevel.Legacy,
        MatrixAccountWeightLevel.Excellent
    };

    [Inject]
    private AuthState Auth { get; set; }

    [Inject]
    private MatrixState Matrix { get; set; }
    
    [Inject]
    private IStringLocalizer Localizer { get; set; }

    private Dictionary<SocialPlatform, int> PlatformCounts = new();

    private Dictionary<SocialLoginStatus, int> LoginStatusCounts = new();

    /// <summary>
    /// Only these statuses get an entry in LoginStatusCounts.
    /// </summary>
    private static readonly SocialLoginStatus[] AllStatus = new[]
    {
        SocialLoginStatus.LoggedIn, SocialLoginStatus.Restricted, SocialLoginStatus.Expired,
        SocialLoginStatus.UnderReview
    };

    protected override void OnInitialized()
    {
        PlatformId = Condition.PlatformId;
        LoginStatus = Condition.LoginStatus;
        WeightLevel = Condition.WeightLevel;
        Running = Condition.Running;
        Tag = Condition.Tag;

        // The keys are fixed here, and RefreshCount only overwrites their values, so accounts on
        // platforms the user is not subscribed to never show up in the platform counts.
        PlatformCounts = Auth.User.GetSubscribedPlatforms()
            .ToDictionary(x => x, _ => 0);

        Watch(Matrix, x => x.Accounts, x => RefreshCount());
        Watch(Matrix, x => x.Tags, x =>
        {
            TagCounts = Matrix.GetTagAssociations(MatrixTagType.Account);
        });
        // Runs after the fields are copied from Condition, so the first counts already reflect the
        // incoming filter.
        RefreshCount();
    }

    private Task TagChanged(MatrixTag tag, bool check)
    {
        // Unchecking clears the tag whichever item was unchecked, since only one tag can be
        // selected; if nothing was selected, it returns without notifying the parent.
        if (!check)
        {
            if (Tag is null)
                return Task.CompletedTask;
            Tag = null;
        }
        else
        {
            // Checking the tag that is already selected is a no-op, so the parent only hears about
            // real changes.
            if (Tag == tag)
                return Task.CompletedTask;
            Tag = tag;
        }

        RefreshCount();
        return ConditionChanged.InvokeAsync(new AccountFilterCondition()
        {
            PlatformId = PlatformId,
            LoginStatus = LoginStatus,
            WeightLevel = WeightLevel,
            Running = Running,
            Tag = Tag
        });
    }

    /// <summary>
    /// 权重等级筛选切换回调（第二参为当前开关状态）。
    /// 与 LoginStatusChanged 保持同样「取反 or set」模式：勾选某项 → set；取消勾选 → 清空。
    /// </summary>
    private Task WeightLevelChanged(MatrixAccountWeightLevel? level, bool check)
    {
        if (!check)
        {
            if (WeightLevel is null)
                return Task.CompletedTask;
            WeightLevel = null;
        }
        else
        {
            // Picking Low while Medium is selected replaces Medium, because only one level is
            // kept.
            if (WeightLevel == level)
                return Task.CompletedTask;
            WeightLevel = level;
        }

        RefreshCount();
        return ConditionChanged.InvokeAsync(new AccountFilterCondition()
        {
            PlatformId = PlatformId,
            LoginStatus = LoginStatus,
            WeightLevel = WeightLevel,
            Running = Running,
            Tag = Tag
        });
    }

    /// <summary>
    /// This has no early return, so the parent is notified even when the value did not change.
    /// </summary>
    private Task RunningChanged(bool check)
    {
        Running = check;
        LoginStatus = null;
        RefreshCount();
        return ConditionChanged.InvokeAsync(new AccountFilterCondition()
        {
            PlatformId = PlatformId,
            LoginStatus = LoginStatus,
            WeightLevel = WeightLevel,
            Running = Running,
            Tag = Tag
        });
    }

    private Task LoginStatusChanged(SocialLoginStatus? status, bool check)
    {
        // This is cleared before the early returns below, so it takes effect even when no event is
        // raised.
        Running = false;
        if (!check)
        {
            if (LoginStatus is null)
                return Task.CompletedTask;
            LoginStatus = null;
        }
        else
        {
            if (LoginStatus == status)
                return Task.CompletedTask;
            LoginStatus = status;
        }

        RefreshCount();
        return ConditionChanged.InvokeAsync(new AccountFilterCondition()
        {
            PlatformId = PlatformId,
            LoginStatus = LoginStatus,
            WeightLevel = WeightLevel,
            Running = Running,
            Tag = Tag
        });
    }

    private Task PlatformChanged(SocialPlatformId? platformId, bool check)
    {
        if (!check)
        {
            if (PlatformId is null)
                return Task.CompletedTask;
            PlatformId = null;
        }
        else
        {
            // The platform is the only selection that narrows every section's counts, including
            // the running count.
            if (PlatformId == platformId)
                return Task.CompletedTask;
            PlatformId = platformId;
        }

        RefreshCount();
        return ConditionChanged.InvokeAsync(new AccountFilterCondition()
        {
            PlatformId = PlatformId,
            LoginStatus = LoginStatus,
            WeightLevel = WeightLevel,
            Running = Running,
            Tag = Tag
        });
    }
    

    /// <summary>
    /// Each section is counted under some of the other active selections but never its own, so a
    /// number shows how many accounts that option would list. For example, with platform X and
    /// LoggedIn selected, the Expired count means Expired accounts on X. The Low count means Low
    /// accounts on X that are LoggedIn.
    /// </summary>
    private void RefreshCount()
    {
        // Materializes the accounts once so every query below scans the same snapshot.
        var accounts = Matrix.Accounts.ToList();
        foreach (var platform in PlatformCounts.Keys)
        {
            // The keys are SocialPlatform objects while the filter holds an id, so the match is
            // made on Id.
            var subset = accounts.Where(x => x.Platform.Id == platform.Id);
            if (LoginStatus is not null)
                subset = subset.Where(x => x.LoginStatus == LoginStatus.Value);
            if (WeightLevel is not null)
                subset = subset.Where(x => x.WeightLevel == WeightLevel.Value);
            PlatformCounts[platform] = subset.Count();
        }

        // Only the platform narrows the running count; the status, weight and tag selections do
        // not.
        if (PlatformId is not null)
            RunningCount = accounts.Count(x => x.IsRunning && x.Platform.Id == PlatformId.Value);
        else
            RunningCount = accounts.Count(x => x.IsRunning);

        foreach (var status in AllStatus)
        {
            // Only the platform narrows status counts; the weight level does not.
            var subset = accounts.Where(x => x.LoginStatus == status);
            if (PlatformId is not null)
                subset = subset.Where(x => x.Platform.Id == PlatformId.Value);
            LoginStatusCounts[status] = subset.Count();
        }

        foreach (var level in AllLevels)
        {
            // Weight counts are narrowed by both platform and login status.
            var subset = accounts.Where(x => x.WeightLevel == level);
            if (PlatformId is not null)
                subset = subset.Where(x => x.Platform.Id == PlatformId.Value);
            if (LoginStatus is not null)
                subset = subset.Where(x => x.LoginStatus == LoginStatus.Value);
            WeightLevelCounts[level] = subset.Count();
        }
    }
}
