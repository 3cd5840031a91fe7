using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Matrix;

public class AccountCardTests : BunitContext
{
    private readonly string _folder = Directory.CreateTempSubdirectory("card").FullName;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Directory.Delete(_folder, true);
    }

    private sealed class WaitTask(MatrixAccount account) : MatrixAccountBrowserTask(account)
    {
        public override string Name => "wait";
        public override MatrixOperationType OperationType => MatrixOperationType.Test;
        protected override Task ExecuteAsync() => Task.Delay(Timeout.Infinite, Cancellation);
    }

    private async Task<(MatrixState, MatrixAccount, IRenderedComponent<AccountCard>)> RenderAsync()
    {
        var state = await AccountPageTests.AddServicesAsync(this, _folder);
        await state.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.TikTok, LoginStatus = SocialLoginStatus.LoggedIn }]);
        var account = state.Accounts[0];
        return (state, account, Render<AccountCard>(p => p.Add(x => x.Account, account)));
    }

    [Fact]
    public async Task AnAccountIsLockedOutForTheLimitsDurationUntilUnlocked()
    {
        var (state, account, card) = await RenderAsync();
        var settings = state.Services.GetRequiredService<MatrixPoolState>().GetRiskLimitSettings(SocialPlatformId.TikTok);
        await settings.SetLockoutSettingsAsync(new RiskLockoutSettings { RiskSuspected = TimeSpan.FromMinutes(5) });
        var now = DateTimeOffset.Now;

        await state.Services.GetRequiredService<MatrixPoolState>().GetPool(SocialPlatformId.TikTok).LockoutAsync(account, LockoutReason.RiskSuspected, now: now);
        card.Render();

        Assert.Equal(now.AddMinutes(5), account.LockoutEnd);
        card.Find($"#lo-{account.Id}");

        await account.UnlockAsync();
        card.Render();

        Assert.Empty(card.FindAll($"#lo-{account.Id}"));
        Assert.False((await MatrixStateTests.LoadAsync(_folder)).Accounts[0].IsAnyLockout());
    }

    [Fact]
    public async Task TheStopButtonCancelsTheRunningTask()
    {
        var (state, account, card) = await RenderAsync();
        var task = new WaitTask(account);
        var run = state.TaskState.ExecuteAsync(task);
        card.WaitForAssertion(() => Assert.Empty(card.FindAll($"#t-{account.Id}")));

        card.FindAll("fluent-button").Last().Click();
        await run;

        Assert.Equal(MatrixTaskStatus.Canceled, task.Status);
        card.WaitForAssertion(() => card.Find($"#t-{account.Id}"));
    }
}
