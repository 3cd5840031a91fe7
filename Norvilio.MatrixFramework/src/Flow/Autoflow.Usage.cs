using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Flow;

// What the account usage views read: the platform's account pool, its usage records and quotas.
public partial class Autoflow
{
    /// <summary>The account pool of the flow's platform (shared by the platform's flows).</summary>
    [NotMapped]
    public MatrixAccountPool Pool => Manager.Services.GetRequiredService<MatrixPoolState>().GetPool(PlatformId);

    /// <summary>The usage records: one row an account operation, with the run task's id.</summary>
    [NotMapped]
    public IDbContextFactory<MatrixUsageDbContext> UsageDbFactory => Manager.Services.GetRequiredService<IDbContextFactory<MatrixUsageDbContext>>();

    [NotMapped]
    public AutoflowQuotaProvider AlgorithmProvider => new(Pool);

    /// <summary>The flow's tasks the program knows now (the running run).</summary>
    [NotMapped]
    public IReadOnlyList<MatrixTask> Tasks => RunningTask is { } task ? [task] : [];

    /// <summary>
    /// The pool's accounts (all, or those of the ids and weight levels given), with their weight.
    /// </summary>
    public async IAsyncEnumerable<(Guid accountId, MatrixAccountWeightLevel weight)> SelectAccountIds(
        IReadOnlyCollection<Guid>? accountIds, IReadOnlyCollection<MatrixAccountWeightLevel>? weights)
    {
        foreach (var account in Pool.Accounts)
        {
            if ((accountIds is not { Count: > 0 } || accountIds.Contains(account.Id)) && (weights is not { Count: > 0 } || weights.Contains(account.WeightLevel)))
                yield return (account.Id, account.WeightLevel);
        }
        await Task.CompletedTask;
    }
}

/// <summary>
/// An account's quotas by its weight level in the pool's risk limits: how many of each operation
/// (or successes/failures) it may do in 24 hours; an operation with no limit is left out.
/// </summary>
public class AutoflowQuotaProvider(MatrixAccountPool pool)
{
    public Task<Dictionary<MatrixOperationType, long>> GetQuotaAsync(Guid accountId, MatrixTaskType taskType, long? taskId)
    {
        var quota = new Dictionary<MatrixOperationType, long>();
        if (pool.Accounts.FirstOrDefault(x => x.Id == accountId) is not { } account)
            return Task.FromResult(quota);
        var limit = pool.UsageOptions.GetLimit(account.WeightLevel);
        void Add(MatrixOperationType type, int value)
        {
            if (value > 0) quota[type] = value;
        }
        Add(MatrixOperationType.Collect, limit.CollectOptions.MaxUsesLimit);
        Add(MatrixOperationType.PersonalLetter, limit.MessageOptions.MaxUsesLimit);
        Add(MatrixOperationType.PersonalLetter_Success, limit.MessageOptions.MaxSuccessLimit);
        Add(MatrixOperationType.PersonalLetter_Failure, limit.MessageOptions.MaxFailureLimit);
        Add(MatrixOperationType.Comment, limit.CommentOptions.MaxUsesLimit);
        Add(MatrixOperationType.Comment_Success, limit.CommentOptions.MaxSuccessLimit);
        Add(MatrixOperationType.Comment_Failure, limit.CommentOptions.MaxFailureLimit);
        Add(MatrixOperationType.Follow, limit.FollowOptions.MaxUsesLimit);
        Add(MatrixOperationType.Like, limit.LikeOptions.MaxUsesLimit);
        return Task.FromResult(quota);
    }
}
