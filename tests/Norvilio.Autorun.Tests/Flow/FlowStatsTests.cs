using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow.Home;
using Norvilio.Autorun.Components.Flow.StatView;
using Norvilio.Autorun.Tests.AI;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// A flow's stats tab and home charts, from what a run wrote.
/// </summary>
public class FlowStatsTests() : FlowRunContext("flowstats")
{
    [Fact]
    public async Task TheStatsAndHomeChartsShowARunsSearchesAndFilterDecisions()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 2);
        var parameters = AutoflowStartParameters.Create(flow.PlatformSupports);
        parameters.SetOptions(true, false, false, false, false, false, false, false);
        parameters.ContactSearch.Types = ContactSearchType.User;
        parameters.GroupSearch.Types = GroupSearchType.None;
        flow.Start(Services.GetRequiredService<MatrixTaskScheduler>(), parameters);
        while (flow.Status != AutoflowStatus.Off)
            await Task.Delay(50);
        await using var db = flow.CreateEventDbContext();
        var allowed = await db.BusinessFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow);
        var denied = await db.BusinessFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Deny);

        // The stats tab: the term's 30 hits and how many passed, then the denied reasons.
        var stats = Render<AutoflowStatsView>(p => p.Add(x => x.Flow, flow));
        stats.WaitForAssertion(() => Assert.Contains("camping travel", stats.Markup));
        var row = stats.FindAll("tr").Single(x => x.TextContent.Contains("camping travel"));
        Assert.Contains(">30<", row.InnerHtml);
        Assert.Contains($">{allowed}<", row.InnerHtml);
        stats.FindAll("div").Last(x => x.TextContent == "筛选拒绝统计").Click();
        stats.WaitForAssertion(() => Assert.Contains($">{denied}<", stats.Find("tbody").InnerHtml));

        // The home page: run count, the counters' totals, and the charts drawn from the same data.
        var home = Render<HomeView>(p => p.Add(x => x.Flow, flow));
        home.WaitForAssertion(() => Assert.Equal(4, home.FindAll("svg.apexcharts-svg").Count));
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll("rect.apexcharts-bar-area")));
        Assert.Contains("camping travel", home.Markup);
        Assert.Contains("85 ~ 100", home.Markup);
        Assert.Equal(30, flow.Counter.RealTimeContactSearchUniqueCount);
    }
}
