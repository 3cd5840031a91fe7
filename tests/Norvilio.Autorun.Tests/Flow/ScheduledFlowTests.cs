using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Schedule;
using Norvilio.Autorun.Tests.AI;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Schedule;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Recognition;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// Flow plans on /schedule/flow, fired by the task scheduler.
/// </summary>
public class ScheduledFlowTests() : FlowRunContext("flowplan")
{
    [Fact]
    public async Task APlannedFlowRunsOnItsTriggerAndItsCardCountsTheRun()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 2);
        var dialogs = Render<FluentDialogProvider>();
        Render<FluentTooltipProvider>();
        var view = Render<ScheduledFlowTaskView>();

        // A user creates the plan: the flow, its start parameters (users searched, then filtered only), every day at 20:00.
        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("创建计划")).Click();
        dialogs.WaitForState(() => dialogs.FindComponents<ScheduledFlowTaskDialog>().Count > 0);
        var item = dialogs.FindComponents<FluentMenuItem>().Single(x => x.Markup.Contains("户外灯具"));
        await item.InvokeAsync(() => item.Instance.OnClick.InvokeAsync());
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("设置启动参数")).Click();
        dialogs.WaitForState(() => dialogs.FindComponents<AutoflowStartB2BDialog>().Count > 0);
        var parameters = dialogs.FindComponent<AutoflowStartB2BDialog>();
        foreach (var label in new[] { "搜索公共主页", "搜索帖子", "搜索标签", "下一步：截流", "下一步：触达" })
        {
            var box = parameters.FindComponents<FluentCheckbox>().Single(x => x.Instance.Label == label);
            await box.InvokeAsync(() => box.Instance.ValueChanged.InvokeAsync(false));
        }
        parameters.FindAll("fluent-button").Single(x => x.TextContent.Trim() == "确定").Click();
        dialogs.WaitForState(() => dialogs.FindComponents<AutoflowStartB2BDialog>().Count == 0);
        FluentButton Confirm() => dialogs.FindComponents<FluentButton>().Single(x => x.Markup.Contains("确定")).Instance;
        Assert.True(Confirm().Disabled);
        var twenty = dialogs.FindComponents<FluentCheckbox>().Single(x => x.Markup.Contains("20:00"));
        await twenty.InvokeAsync(() => twenty.Instance.ValueChanged.InvokeAsync(true));
        Assert.False(Confirm().Disabled);
        await dialogs.InvokeAsync(() => Confirm().OnClick.InvokeAsync());
        var start = Services.GetRequiredService<MatrixTaskScheduler>().ScheduledTasks.Single().NextAt!.Value;
        Assert.Equal(TimeSpan.FromHours(20), start.TimeOfDay);
        view.WaitForAssertion(() => Assert.Contains("已累计运行 0 次", view.Markup));

        // The plan is kept: a restart (a new manager on the same database) schedules it again.
        var scheduler = Matrix.MatrixTaskSchedulerTests.Create().Scheduler;
        await new AutoflowScheduleManager(Services.GetRequiredService<IDbContextFactory<MatrixFramework.Flow.Stores.AutoflowDbContext>>(), scheduler,
            Services.GetRequiredService<AutoflowManager>()).LoadAsync();
        var reloaded = (AutoflowScheduledTask)scheduler.ScheduledTasks.Single();
        Assert.Equal((start, ContactSearchType.User, flow), (reloaded.NextAt, reloaded.StartParameters.ContactSearch.Types, reloaded.Flow));

        Services.GetRequiredService<MatrixTaskScheduler>().Tick(start);
        Assert.Equal(AutoflowStatus.Active, flow.Status);
        view.WaitForAssertion(() => Assert.Contains("已累计运行 1 次", view.Markup));
        while (flow.Status != AutoflowStatus.Off)
            await Task.Delay(50);

        await using var db = flow.CreateEventDbContext();
        var report = await db.Reports.SingleAsync();
        Assert.True(report.IsScheduled && report.SearchCount > 0);
    }
}
