using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Matrix;

public class MatrixAccountPoolTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("pool").FullName;
    private readonly DateTimeOffset _t0 = DateTimeOffset.Now;

    public void Dispose() => Directory.Delete(_folder, true);

    private async Task<(MatrixPoolState Pool, MatrixAccount A, MatrixAccount B)> LoadAsync()
    {
        var state = await MatrixStateTests.LoadAsync(_folder);
        if (state.Accounts.Count == 0)
        {
            await state.AddAccountsAsync([
                new MatrixAccount { Platform = SocialPlatform.Demo, Name = "a", LoginStatus = SocialLoginStatus.LoggedIn },
                new MatrixAccount { Platform = SocialPlatform.Demo, Name = "b", LoginStatus = SocialLoginStatus.LoggedIn }]);
        }

        return (state.Services.GetRequiredService<MatrixPoolState>(), state.Accounts.Single(x => x.Name == "a"), state.Accounts.Single(x => x.Name == "b"));
    }

    [Fact]
    public async Task MessagesWaitForTheIntervalAndStopAtTheDailyLimitAcrossRestarts()
    {
        var (state, a, _) = await LoadAsync();
        var settings = state.GetRiskLimitSettings(SocialPlatformId.Virtual);
        var limit = settings.GetLimit(a.WeightLevel);
        limit.MessageOptions.IntervalSeconds = new(10, 10);
        limit.MessageOptions.MaxUsesLimit = 2;
        await settings.SaveAsync();
        var pool = state.GetPool(SocialPlatformId.Virtual);

        Assert.True(pool.CanUse(a, MatrixOperationType.DirectMessage, _t0));
        pool.Record(a, MatrixOperationType.DirectMessage, true, now: _t0);
        Assert.False(pool.CanUse(a, MatrixOperationType.Follow, _t0.AddSeconds(5)));
        Assert.True(pool.CanUse(a, MatrixOperationType.DirectMessage, _t0.AddSeconds(11)));
        pool.Record(a, MatrixOperationType.DirectMessage, false, now: _t0.AddSeconds(11));

        state.RunMode = RunMode.Dangerous;
        Assert.True(pool.CanUse(a, MatrixOperationType.Follow, _t0.AddSeconds(12)));
        Assert.False(pool.CanUse(a, MatrixOperationType.DirectMessage, _t0.AddSeconds(12)));

        var (restarted, a2, _) = await LoadAsync();
        Assert.Equal(new UseState(2, 1, 1, 1), restarted.GetPool(SocialPlatformId.Virtual).GetAccountUsageSnapshot().Single(x => x.Account == a2).DirectMessage);
        Assert.False(restarted.GetPool(SocialPlatformId.Virtual).CanUse(a2, MatrixOperationType.DirectMessage, _t0.AddMinutes(1)));
    }

    [Fact]
    public async Task LockoutsAndAccountListsDecideWhoIsRented()
    {
        var (state, a, b) = await LoadAsync();
        var pool = state.GetPool(SocialPlatformId.Virtual);
        var settings = pool.UsageOptions;

        await pool.LockoutAsync(a, LockoutReason.TouchRateLimit, MatrixOperationType.Follow, _t0);
        Assert.False(pool.CanUse(a, MatrixOperationType.Follow, _t0.AddMinutes(1)));
        Assert.True(pool.CanUse(a, MatrixOperationType.Like, _t0.AddMinutes(1)));
        Assert.True(pool.CanUse(a, MatrixOperationType.Follow, _t0 + settings.LockoutSettings.TouchRateLimit));

        await pool.LockoutAsync(b, LockoutReason.RiskSuspected, now: _t0);
        Assert.Equal(LockoutReason.RiskSuspected, b.LockoutReason);
        Assert.False(pool.CanUse(b, MatrixOperationType.Like, _t0.AddMinutes(1)));

        await settings.SetAllAccountsForCollect(false);
        await settings.AddRuleAccountsAsync(MatrixAccountUseScenario.Collect, RuleType.Allow, [a]);
        Assert.Same(a, pool.Rent(MatrixOperationType.Collect, _t0.AddMinutes(1)));
        Assert.Null(pool.Rent(MatrixOperationType.Collect, _t0.AddMinutes(1)));
        var snapshot = pool.GetUsageSnapshot();
        Assert.Equal((1, 1, 2, 1), (snapshot.CollectTotal, snapshot.CollectInUsed, snapshot.TouchTotal, snapshot.TouchLimit));

        await pool.LockoutAsync(null, LockoutReason.IpRateLimit, now: _t0.AddMinutes(1));
        pool.Return(a);
        Assert.Null(pool.Rent(MatrixOperationType.Like, _t0.AddMinutes(2)));
    }
}
