using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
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
        var parameters = AutoflowStartParameters.Create(flow.PlatformSupports);
        parameters.SetOptions(true, false, false, false, false, false, false, false);
        parameters.ContactSearch.Types = ContactSearchType.User;
        var start = DateTimeOffset.Now.AddMinutes(5);
        await Services.GetRequiredService<AutoflowScheduleManager>()
            .AddAsync(flow, parameters, new IntervalTrigger { StartAt = start, Interval = TimeSpan.FromHours(1) }, null, null);

        var view = Render<ScheduledFlowTaskView>();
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
