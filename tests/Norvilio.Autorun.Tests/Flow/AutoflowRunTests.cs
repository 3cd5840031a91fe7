using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Flow.DataView;
using Norvilio.Autorun.Tests.AI;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Recognition;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>The flow services of the tests, with the stand-in server for AI and face recognition.</summary>
public abstract class FlowRunContext(string prefix) : BunitContext, IAsyncLifetime
{
    protected readonly string _folder = Directory.CreateTempSubdirectory(prefix).FullName;
    protected WebApplication _server = null!;

    public async Task InitializeAsync()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        _server = await AIClientTests.AddAIClientAsync(Services);
        Services.AddFaceRecognitionClient(o => o.BaseAddress = _server.Urls.First() + "/api/v3/");
        Services.AddFluentUIComponents();
        Services.AddMatrix(o => o.UserDataDirectory = _folder).AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => _folder);
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_folder, true);
    }
}

/// <summary>
/// Flow runs on the virtual platform against the stand-in server (AI and face recognition).
/// </summary>
public class AutoflowRunTests() : FlowRunContext("flowrun")
{
    /// <summary>A paid user (in test code only), virtual accounts and a flow of a business on the virtual platform.</summary>
    internal static async Task<Autoflow> CreateFlowAsync(IServiceProvider services, BusinessType type, int accounts, SocialPlatform? platform = null)
    {
        services.GetRequiredService<AuthState>().User = new UserInfo { Subscriptions = [new() { ModuleId = (long)SocialPlatformId.TikTok }] };
        var matrix = services.GetRequiredService<MatrixState>();
        await matrix.LoadAsync();
        await matrix.CreateVirtualAccountsAsync(accounts);
        services.GetRequiredService<MatrixPoolState>().RunMode = RunMode.Dangerous;
        await using (var db = await services.GetRequiredService<IDbContextFactory<MatrixDbContext>>().CreateDbContextAsync())
        {
            db.BusinessScopes.Add(new BusinessScope { Name = "户外灯具", Description = "camping travel", BusinessType = type });
            await db.SaveChangesAsync();
        }
        var businesses = services.GetRequiredService<BusinessScopeManager>();
        await businesses.LoadAsync();
        var flows = services.GetRequiredService<AutoflowManager>();
        await flows.LoadAsync();
        var flow = await flows.CreateAsync(platform ?? SocialPlatform.Demo, businesses.BusinessScopes[0]);
        await flow.AddSearchTermsAsync(SearchTermType.Keyword, ["camping travel"], "en");
        return flow;
    }

    [Fact]
    public async Task AUserStartsAFlowWatchesItsCountersGrowAndStopsIt()
    {
        var flow = await CreateFlowAsync(Services, BusinessType.B2C, 3);
        // Women only: the gender comes from the avatar through the face recognition server.
        await flow.UpdateAsync(x => x.ConsumerFilterOptions.Gender = new GenderCondition(FilterMode.Strict, Gender.Female));
        var dialogs = Render<FluentDialogProvider>();
        Render<FluentTooltipProvider>();
        var view = Render<AutoflowDetailView>(p => p.Add(x => x.Flow, flow));

        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("启动 AI 自动化任务")).Click();
        dialogs.WaitForAssertion(() => Assert.Contains("开始运行", dialogs.Markup));
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("开始运行")).Click();

        view.WaitForAssertion(() => Assert.True(flow.Counter.Consumer.Allowed + flow.Counter.Consumer.Denied > 0), TimeSpan.FromSeconds(60));
        Assert.Equal(AutoflowStatus.Active, flow.Status);
        view.WaitForAssertion(() => Assert.NotEqual("0", view.Find("dd.text-muted").TextContent));
        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("停止")).Click();
        view.WaitForAssertion(() => Assert.Equal(AutoflowStatus.Off, flow.Status), TimeSpan.FromSeconds(30));

        await using var db = flow.CreateEventDbContext();
        var report = await db.Reports.SingleAsync();
        Assert.True(report.EndedAt > 0 && report.SearchCount > 0 && report.Nodes.HasFlag(AutoflowNodeKind.ConsumerFilter));
        var consumers = await db.ConsumerFilterStates.Include(x => x.Contact).Where(x => x.FilterStatus != FilterStatus.None).ToListAsync();
        Assert.All(consumers, x => Assert.NotNull(x.Contact.Gender));
        Assert.All(consumers.Where(x => x.FilterStatus == FilterStatus.Allow), x => Assert.Equal(Gender.Female, x.Contact.Gender));
        Assert.Contains(consumers, x => x.Contact.Gender == Gender.Male && x.FilterStatus == FilterStatus.Deny);

        // The finish toast's argument, /flow/{id}/report/{id}, opens the run's report.
        Render<Norvilio.Autorun.Components.Pages.Flow>(p => p.Add(x => x.Id, flow.Id).Add(x => x.ReportId, report.Id));
        dialogs.WaitForAssertion(() => Assert.Contains("第 1 次运行", dialogs.Markup));
        Assert.Contains($"<div>{report.SearchCount}</div>", dialogs.Markup);
    }

    [Fact]
    public async Task ATouchThePlatformRateLimitsLocksTheAccountOutAndRecordsTheRisk()
    {
        Services.AddSingleton(System.Reflection.DispatchProxy.Create<Lantern.ILanternApp, Components.MainLayoutTests.NoApp>());
        var flow = await CreateFlowAsync(Services, BusinessType.B2B, 1);
        await flow.UpdateAsync(x => x.BusinessFilterOptions.AIMatchThreshold = default);
        var (limit, wait) = (VirtualSocialNetwork.HourlyTouchLimit, AutoflowRunTask.MaxAccountWait);
        VirtualSocialNetwork.HourlyTouchLimit = 2;
        AutoflowRunTask.MaxAccountWait = TimeSpan.FromMilliseconds(300);
        try
        {
            var parameters = AutoflowStartParameters.Create(flow.PlatformSupports);
            parameters.SetOptions(true, false, true, false, false, false, false, false);
            parameters.ContactSearch.Types = ContactSearchType.User;
            parameters.GroupSearch.Types = GroupSearchType.None;
            parameters.ContactTouch.Types = TouchType.Follow;
            var scheduler = Services.GetRequiredService<MatrixTaskScheduler>();
            var task = flow.Start(scheduler, parameters)!;
            while (flow.Status != AutoflowStatus.Off)
                await Task.Delay(50);
            Assert.Null(task.Exception);
        }
        finally
        {
            (VirtualSocialNetwork.HourlyTouchLimit, AutoflowRunTask.MaxAccountWait) = (limit, wait);
        }

        var account = Services.GetRequiredService<MatrixState>().Accounts.Single();
        var pool = Services.GetRequiredService<MatrixPoolState>().GetPool(SocialPlatformId.Virtual);
        Assert.False(pool.CanUse(account, MatrixOperationType.Follow, DateTimeOffset.Now));
        Assert.Equal((account.Id, LockoutReason.TouchRateLimit), (flow.RiskRecords.Single().AccountId!.Value, flow.RiskRecords.Single().LockReason));
        await using var db = flow.CreateEventDbContext();
        var report = await db.Reports.SingleAsync();
        // Only the two touches within the limit were done; the search went on without the touches.
        Assert.Equal((2, 1, 30), (report.TouchSuccessCount, report.RiskCount, report.SearchCount));
        Assert.Equal(AutoflowStatus.Off, flow.Status);

        // The touch node's log shows the account that touched.
        Render<FluentTooltipProvider>();
        var logs = Render<TargetDataView>(p => p.Add(x => x.Flow, flow).Add(x => x.NodeKind, AutoflowNodeKind.Touch));
        logs.WaitForAssertion(() => Assert.Contains(logs.FindComponents<AccountHeader>(), x => x.Instance.Account == account));
    }

    [Fact]
    public void TheFilterDecidesByTheRulesThenByTheMatchScoreBand()
    {
        var today = new DateOnly(2026, 6, 1);
        var contact = new SocialContactEntity { Region = "DE", Gender = Gender.Female, Birthday = new DateOnly(2000, 1, 1), FollowerCount = null };
        var options = new AutoflowContactFilterOptions { AIMatchThreshold = new(45, 70) };
        (FilterStatus, FilterDeniedReason) Decide(int? score) => options.Evaluate(contact, score, x => x == "DE", [], today);

        Assert.Equal([FilterStatus.Allow, FilterStatus.Review, FilterStatus.Deny], new[] { 70, 45, 44 }.Select(x => Decide(x).Item1));
        Assert.Equal(FilterDeniedReason.LowMatchScore, Decide(10).Item2);
        options.AIMatchThreshold = default;
        Assert.Equal(FilterStatus.Allow, Decide(null).Item1);
        // An unknown value passes a plain condition and fails a strict one.
        options.FollowerCount = new RangeCondition(FilterMode.Filter, new(100, null));
        Assert.Equal(FilterStatus.Allow, Decide(null).Item1);
        options.FollowerCount = new RangeCondition(FilterMode.Strict, new(100, null));
        Assert.Equal((FilterStatus.Deny, FilterDeniedReason.RuleMismatch), Decide(null));
        options.FollowerCount = default;
        options.Age = new RangeCondition(FilterMode.Filter, new(18, 25));
        Assert.Equal(FilterStatus.Deny, Decide(null).Item1);
        options.Age = default;
        options.Gender = new GenderCondition(FilterMode.Filter, Gender.Male);
        Assert.Equal(FilterStatus.Deny, Decide(null).Item1);
        options.Gender = default;
        options.Region = FilterMode.Strict;
        contact.Region = "FR";
        Assert.Equal(FilterStatus.Deny, Decide(null).Item1);
    }
}
