using System.Text.Json.Serialization;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// The settings every account of a platform shares: the global collect interval and which
/// accounts may collect and touch. An account list holds the allowed accounts, or the excluded
/// ones when all accounts are used.
/// </summary>
public class RiskLimitCommonSettings
{
    public IntegerRange CollectInterval { get; set; } = new(3, 10);

    public bool UseAllAccountsForCollect { get; set; } = true;

    public bool UseAllAccountsForTouch { get; set; } = true;

    public Dictionary<string, HashSet<Guid>> RuleAccounts { get; set; } = [];

    internal HashSet<Guid> GetRuleAccountIds(MatrixAccountUseScenario scenario, RuleType rule)
    {
        var key = $"{scenario}:{rule}";
        if (!RuleAccounts.TryGetValue(key, out var ids))
        {
            RuleAccounts[key] = ids = [];
        }

        return ids;
    }
}

/// <summary>
/// The risk limits of one platform's accounts, saved in the usage database. Each change is saved
/// at once.
/// </summary>
public class RiskLimitSettings
{
    private MatrixPoolState _state = null!;

    [JsonIgnore]
    public SocialPlatformId PlatformId { get; private set; }

    public RiskLimitCommonSettings Common { get; set; } = new();

    public Dictionary<MatrixAccountWeightLevel, RiskLimitWeightLevelSettings> Levels { get; set; } = [];

    public RiskLockoutSettings LockoutSettings { get; set; } = new();

    internal void Attach(MatrixPoolState state, SocialPlatformId platformId)
    {
        _state = state;
        PlatformId = platformId;
    }

    public RiskLimitWeightLevelSettings GetLimit(MatrixAccountWeightLevel level)
    {
        lock (Levels)
        {
            if (!Levels.TryGetValue(level, out var settings))
            {
                Levels[level] = settings = new();
            }

            return settings;
        }
    }

    /// <summary>
    /// Whether the account may be picked for the scenario by the account lists.
    /// </summary>
    public bool IsAllowed(MatrixAccount account, MatrixAccountUseScenario scenario)
    {
        var useAll = scenario == MatrixAccountUseScenario.Touch ? Common.UseAllAccountsForTouch : Common.UseAllAccountsForCollect;
        return useAll
            ? !Common.GetRuleAccountIds(scenario, RuleType.Deny).Contains(account.Id)
            : Common.GetRuleAccountIds(scenario, RuleType.Allow).Contains(account.Id);
    }

    /// <summary>
    /// The accounts of the list; accounts deleted since are left out.
    /// </summary>
    public HashSet<MatrixAccount> GetRuleAccounts(MatrixAccountUseScenario scenario, RuleType rule)
    {
        var ids = Common.GetRuleAccountIds(scenario, rule);
        return _state.Matrix.Accounts.Where(x => ids.Contains(x.Id)).ToHashSet();
    }

    public Task AddRuleAccountsAsync(MatrixAccountUseScenario scenario, RuleType rule, IEnumerable<MatrixAccount> accounts)
    {
        Common.GetRuleAccountIds(scenario, rule).UnionWith(accounts.Select(x => x.Id));
        return SaveAsync();
    }

    public Task RemoveRuleAccountAsync(MatrixAccountUseScenario scenario, RuleType rule, MatrixAccount account)
    {
        Common.GetRuleAccountIds(scenario, rule).Remove(account.Id);
        return SaveAsync();
    }

    public Task ClearRuleAccountsAsync(MatrixAccountUseScenario scenario, RuleType rule)
    {
        Common.GetRuleAccountIds(scenario, rule).Clear();
        return SaveAsync();
    }

    public Task SetAllAccountsForTouch(bool useAllAccount)
    {
        Common.UseAllAccountsForTouch = useAllAccount;
        return SaveAsync();
    }

    public Task SetAllAccountsForCollect(bool useAllAccount)
    {
        Common.UseAllAccountsForCollect = useAllAccount;
        return SaveAsync();
    }

    public Task SetCommonCollectIntervalAsync(IntegerRange range)
    {
        Common.CollectInterval = range;
        return SaveAsync();
    }

    public Task SetLockoutSettingsAsync(RiskLockoutSettings settings)
    {
        LockoutSettings = settings;
        return SaveAsync();
    }

    /// <summary>
    /// Puts the intervals, limits and lockouts back to their defaults; the account lists stay.
    /// </summary>
    public Task ResetAsync()
    {
        Common.CollectInterval = new RiskLimitCommonSettings().CollectInterval;
        lock (Levels) Levels.Clear();
        LockoutSettings = new();
        return SaveAsync();
    }

    public Task SaveAsync() => _state.SaveAsync(this);
}
