using Norvilio.MatrixFramework.Stores;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// One use of an account in the last 24 hours.
/// </summary>
public class AccountUsageSnapshot
{
    public required MatrixAccount Account { get; init; }

    public UseState Collect { get; init; }

    public UseState DirectMessage { get; init; }

    public UseState Follow { get; init; }

    public UseState PostComment { get; init; }

    public UseState PostLike { get; init; }
}

/// <summary>
/// Decides which account of a platform may do which operation now, by the account lists, the
/// lockouts, the weight level's limits and intervals and the run mode, and records each use in
/// the usage database. Dangerous mode drops the intervals and the 5-minute collect limit; the 24
/// hour limits and the lockouts always hold.
/// </summary>
public class MatrixAccountPool
{
    private static readonly MatrixOperationType[] TouchOperations =
        [MatrixOperationType.PersonalLetter, MatrixOperationType.Follow, MatrixOperationType.Like, MatrixOperationType.Comment];

    private readonly object _lock = new();
    private readonly MatrixPoolState _state;
    private readonly List<(Guid Account, DateTimeOffset At, MatrixOperationType Type, bool Success)> _uses = [];
    private readonly Dictionary<Guid, DateTimeOffset> _nextCollectAt = [];
    private readonly Dictionary<Guid, DateTimeOffset> _nextTouchAt = [];
    private readonly Dictionary<MatrixOperationType, DateTimeOffset> _nextGlobalCollectAt = [];
    private readonly Dictionary<(Guid, MatrixOperationType), DateTimeOffset> _operationLockouts = [];
    private readonly HashSet<Guid> _inUse = [];
    private DateTimeOffset _lockoutEnd;

    internal MatrixAccountPool(MatrixPoolState state, SocialPlatformId platformId)
    {
        _state = state;
        PlatformId = platformId;
        LoadUses(DateTimeOffset.Now);
    }

    public SocialPlatformId PlatformId { get; }

    public RunMode RunMode => _state.RunMode;

    public RiskLimitSettings UsageOptions => _state.GetRiskLimitSettings(PlatformId);

    public IEnumerable<MatrixAccount> Accounts => _state.Matrix.Accounts.Where(x => x.Platform.Id == PlatformId);

    /// <summary>
    /// The pool as a whole is locked out (network, server or IP rate limit) until this time.
    /// </summary>
    public DateTimeOffset LockoutEnd => _lockoutEnd;

    /// <summary>
    /// Picks the least used account that may do the operation now and marks it in use until
    /// Return; null when none may.
    /// </summary>
    public MatrixAccount? Rent(MatrixOperationType operation, DateTimeOffset? now = null)
    {
        var at = now ?? DateTimeOffset.Now;
        lock (_lock)
        {
            if (operation.IsDataCollectOperation() && RunMode != RunMode.Dangerous
                && _nextGlobalCollectAt.GetValueOrDefault(operation) > at)
            {
                return null;
            }

            var account = Accounts.Where(x => !_inUse.Contains(x.Id) && CanUse(x, operation, at))
                .MinBy(x => _uses.Count(u => u.Account == x.Id));
            if (account != null)
            {
                _inUse.Add(account.Id);
            }

            return account;
        }
    }

    public void Return(MatrixAccount account)
    {
        lock (_lock) _inUse.Remove(account.Id);
    }

    public bool CanUse(MatrixAccount account, MatrixOperationType operation, DateTimeOffset now)
    {
        lock (_lock)
        {
            if (_lockoutEnd > now || account.LoginStatus != SocialLoginStatus.LoggedIn
                || (account.LockoutReason != LockoutReason.None && account.LockoutEnd > now)
                || _operationLockouts.GetValueOrDefault((account.Id, operation)) > now)
            {
                return false;
            }

            var collect = operation.IsDataCollectOperation();
            var touch = TouchOperations.Contains(operation);
            if (!collect && !touch)
            {
                return true;
            }

            var settings = UsageOptions;
            if (!settings.IsAllowed(account, collect ? MatrixAccountUseScenario.Collect : MatrixAccountUseScenario.Touch))
            {
                return false;
            }

            var limit = settings.GetLimit(account.WeightLevel);
            var dangerous = RunMode == RunMode.Dangerous;
            if (collect)
            {
                return dangerous || (_nextCollectAt.GetValueOrDefault(account.Id) <= now
                    && !Reached(limit.CollectOptions.MaxUsesLimit, Count(account.Id, null, now.AddMinutes(-5)).Total));
            }

            if (!dangerous && _nextTouchAt.GetValueOrDefault(account.Id) > now)
            {
                return false;
            }

            var options = GetOptions(limit, operation);
            var state = Count(account.Id, operation, now.AddHours(-24));
            return !Reached(options.MaxUsesLimit, state.Total) && !Reached(options.MaxSuccessLimit, state.Success)
                && !Reached(options.MaxFailureLimit, state.Failed) && !Reached(options.MaxConsecutiveFailure, state.FailedConsecutive);
        }
    }

    /// <summary>
    /// Counts a use of the account and starts its interval (and, for a collect, the platform's
    /// interval of that collect type). Messages and comments also store their outcome.
    /// </summary>
    public void Record(MatrixAccount account, MatrixOperationType operation, bool success, long? taskId = null,
        DateTimeOffset? now = null)
    {
        var at = now ?? DateTimeOffset.Now;
        var factor = RunMode switch
        {
            RunMode.Idle or RunMode.Safety => 2,
            RunMode.Fast => 0.5,
            _ => 1,
        };
        var settings = UsageOptions;
        var limit = settings.GetLimit(account.WeightLevel);
        lock (_lock)
        {
            _uses.Add((account.Id, at, operation, success));
            _uses.RemoveAll(x => x.At < at.AddHours(-24));
            if (operation.IsDataCollectOperation())
            {
                _nextCollectAt[account.Id] = at.AddSeconds(limit.CollectOptions.IntervalSeconds.Next() * factor);
                _nextGlobalCollectAt[operation] = at.AddSeconds(settings.Common.CollectInterval.Next() * factor);
            }
            else if (TouchOperations.Contains(operation))
            {
                _nextTouchAt[account.Id] = at.AddSeconds(limit.MessageOptions.IntervalSeconds.Next() * factor);
            }
        }

        using var db = _state.CreateDbContext();
        db.AccountUsages.Add(new MatrixAccountUsage { AccountId = account.Id, TaskId = taskId, CreationTime = at, Amount = 1, Type = operation });
        var outcome = operation switch
        {
            MatrixOperationType.PersonalLetter => success ? MatrixOperationType.PersonalLetter_Success : MatrixOperationType.PersonalLetter_Failure,
            MatrixOperationType.Comment => success ? MatrixOperationType.Comment_Success : MatrixOperationType.Comment_Failure,
            _ => MatrixOperationType.None,
        };
        if (outcome != MatrixOperationType.None)
        {
            db.AccountUsages.Add(new MatrixAccountUsage { AccountId = account.Id, TaskId = taskId, CreationTime = at, Amount = 1, Type = outcome });
        }

        db.SaveChanges();
    }

    /// <summary>
    /// Locks out for the reason's duration: network, server and IP limits lock the whole pool, rate
    /// limits and restrictions lock the account's operation, the rest lock the account.
    /// </summary>
    public Task LockoutAsync(MatrixAccount? account, LockoutReason reason, MatrixOperationType operation = MatrixOperationType.None,
        DateTimeOffset? now = null)
    {
        var end = (now ?? DateTimeOffset.Now) + UsageOptions.LockoutSettings.GetDuration(reason);
        lock (_lock)
        {
            switch (reason)
            {
                case LockoutReason.NetworkError or LockoutReason.PlatformServerError or LockoutReason.IpRateLimit:
                    if (end > _lockoutEnd) _lockoutEnd = end;
                    return Task.CompletedTask;
                case LockoutReason.CollectRateLimit or LockoutReason.TouchRateLimit or LockoutReason.TouchViolated
                    or LockoutReason.TouchDailyLimit or LockoutReason.OperationRestricted when account != null:
                    _operationLockouts[(account.Id, operation)] = end;
                    return Task.CompletedTask;
            }
        }

        return account == null
            ? Task.CompletedTask
            : _state.Matrix.UpdateAsync(account, x =>
            {
                x.LockoutReason = reason;
                x.LockoutEnd = end;
            });
    }

    /// <summary>Ends the account's lockout of the operation (or of the pool with no account).</summary>
    public void Unlock(Guid? account, MatrixOperationType operation)
    {
        lock (_lock)
        {
            if (account == null)
                _lockoutEnd = default;
            else
                _operationLockouts.Remove((account.Value, operation));
        }
    }

    public UsageAccountSnapshot GetUsageSnapshot()
    {
        var now = DateTimeOffset.Now;
        var settings = UsageOptions;
        var collect = Accounts.Where(x => settings.IsAllowed(x, MatrixAccountUseScenario.Collect)).ToList();
        var touch = Accounts.Where(x => settings.IsAllowed(x, MatrixAccountUseScenario.Touch)).ToList();
        lock (_lock)
        {
            var collectInUse = collect.Count(x => _inUse.Contains(x.Id));
            var collectLimit = collect.Count(x => !_inUse.Contains(x.Id) && !CanUse(x, MatrixOperationType.Collect, now));
            var touchInUse = touch.Count(x => _inUse.Contains(x.Id));
            var touchLimit = touch.Count(x => !_inUse.Contains(x.Id) && !TouchOperations.Any(op => CanUse(x, op, now)));
            return new UsageAccountSnapshot
            {
                CollectTotal = collect.Count,
                CollectInUsed = collectInUse,
                CollectLimit = collectLimit,
                CollectIdle = collect.Count - collectInUse - collectLimit,
                TouchTotal = touch.Count,
                TouchInUsed = touchInUse,
                TouchLimit = touchLimit,
                TouchIdle = touch.Count - touchInUse - touchLimit,
            };
        }
    }

    public IReadOnlyList<AccountUsageSnapshot> GetAccountUsageSnapshot()
    {
        var since = DateTimeOffset.Now.AddHours(-24);
        lock (_lock)
        {
            return Accounts.Select(x => new AccountUsageSnapshot
            {
                Account = x,
                Collect = Count(x.Id, null, since),
                DirectMessage = Count(x.Id, MatrixOperationType.PersonalLetter, since),
                Follow = Count(x.Id, MatrixOperationType.Follow, since),
                PostComment = Count(x.Id, MatrixOperationType.Comment, since),
                PostLike = Count(x.Id, MatrixOperationType.Like, since),
            }).ToList();
        }
    }

    /// <summary>
    /// The uses of one operation (null: any collect) since the given time, oldest first.
    /// </summary>
    private UseState Count(Guid account, MatrixOperationType? operation, DateTimeOffset since)
    {
        int total = 0, success = 0, failed = 0, consecutive = 0;
        foreach (var use in _uses)
        {
            if (use.Account != account || use.At < since
                || (operation == null ? !use.Type.IsDataCollectOperation() : use.Type != operation))
            {
                continue;
            }

            total++;
            if (use.Success)
            {
                success++;
                consecutive = 0;
            }
            else
            {
                failed++;
                consecutive++;
            }
        }

        return new UseState(total, success, failed, consecutive);
    }

    private static bool Reached(int limit, int count) => limit > 0 && count >= limit;

    private static RiskLimitOperationOptions GetOptions(RiskLimitWeightLevelSettings limit, MatrixOperationType operation)
        => operation switch
        {
            MatrixOperationType.PersonalLetter => limit.MessageOptions,
            MatrixOperationType.Follow => limit.FollowOptions,
            MatrixOperationType.Like => limit.LikeOptions,
            _ => limit.CommentOptions,
        };

    /// <summary>
    /// Takes up the last 24 hours of uses from the usage database, so the daily limits hold across
    /// restarts. A message or comment counts once, by its outcome row.
    /// </summary>
    private void LoadUses(DateTimeOffset now)
    {
        var accounts = Accounts.Select(x => x.Id).ToHashSet();
        using var db = _state.CreateDbContext();
        var since = now.AddHours(-24);
        foreach (var row in db.AccountUsages.Where(x => x.CreationTime >= since).OrderBy(x => x.CreationTime).ToList())
        {
            if (row.AccountId is not { } id || !accounts.Contains(id)
                || row.Type is MatrixOperationType.PersonalLetter or MatrixOperationType.Comment)
            {
                continue;
            }

            var (type, success) = row.Type switch
            {
                MatrixOperationType.PersonalLetter_Success => (MatrixOperationType.PersonalLetter, true),
                MatrixOperationType.PersonalLetter_Failure => (MatrixOperationType.PersonalLetter, false),
                MatrixOperationType.Comment_Success => (MatrixOperationType.Comment, true),
                MatrixOperationType.Comment_Failure => (MatrixOperationType.Comment, false),
                _ => (row.Type, true),
            };
            _uses.Add((id, row.CreationTime, type, success));
        }
    }
}
