using Bunit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Flow.CustomTask;
using Norvilio.Autorun.Components.Flow.DataView;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// A flow's groups on the virtual platform: searched, sorted by the AI, their members taken; the group library.
/// </summary>
public class GroupFlowTests : FlowRunContext
{
    public GroupFlowTests() : base("flowgroup")
        => Services.AddSingleton(System.Reflection.DispatchProxy.Create<Lantern.ILanternApp, Components.MainLayoutTests.NoApp>());

    [Fact]
    public async Task AGroupRunSortsTheGroupsItFindsByTheAIAndTakesTheMembersOfTheAllowedOnes()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2C, 2);
        var parameters = AutoflowStartParameters.Create(flow.PlatformSupports);
        parameters.SetOptions(false, false, false, false, false, true, true, true);
        parameters.ContactSearch.Types = ContactSearchType.None;
        flow.Start(Services.GetRequiredService<MatrixTaskScheduler>(), parameters);
        while (flow.Status != AutoflowStatus.Off)
            await Task.Delay(50);

        await using var db = flow.CreateEventDbContext();
        var groups = await db.GroupFilterStates.ToListAsync();
        Assert.Contains(groups, x => x.FilterStatus == FilterStatus.Allow && x.FilterScore >= 70 && x.InterceptExecuteCount == 1);
        Assert.Contains(groups, x => x.FilterStatus == FilterStatus.Review);
        Assert.Contains(groups, x => x.FilterStatus == FilterStatus.Deny && x.DeniedReason == FilterDeniedReason.LowMatchScore);
        Assert.All(groups.Where(x => x.FilterStatus != FilterStatus.Allow), x => Assert.Equal(0, x.InterceptExecuteCount));
        // The members came in as consumers from their group, and went on through the consumer filter.
        var allowed = groups.Where(x => x.FilterStatus == FilterStatus.Allow).Select(x => x.GroupId).ToList();
        var members = await db.ConsumerFilterStates.ToListAsync();
        Assert.Equal(allowed.Count * 8, members.Count);
        Assert.All(members, x => Assert.Contains(x.SourceId!.Value, allowed));
        Assert.DoesNotContain(members, x => x.FilterStatus == FilterStatus.None);
        Assert.Equal(groups.Count, await db.EventLogs.CountAsync(x => x.OperationType == MatrixFramework.MatrixOperationType.GroupSearch));
        // The report counts the group filter's decisions with the member filter's.
        var report = await db.Reports.SingleAsync();
        Assert.Equal(groups.Count + members.Count, report.AllowedCount + report.ReviewCount + report.DeniedCount);

        // The counter's 小组 opens the group library; a member's detail names its group.
        var dialogs = Render<FluentDialogProvider>();
        var view = Render<AutoflowDetailView>(p => p.Add(x => x.Flow, flow));
        view.FindAll("div.group.cursor-pointer").Single(x => x.TextContent.Contains("小组")).Click();
        view.WaitForAssertion(() => Assert.Contains($"已通过 ({allowed.Count})", view.Markup));
        Assert.Contains($"已拒绝 ({groups.Count(x => x.FilterStatus == FilterStatus.Deny)})", view.Markup);
        var member = members[0];
        // The dialog's task ends when it closes.
        _ = dialogs.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowDialogAsync<ContactDetailDialog>(o =>
            o.Parameters.Add(nameof(ContactDetailDialog.Content), new ContactDetailDialog.ContactDetailDialogOptions
            {
                Flow = flow, ContactId = member.ContactId, TargetRole = TargetRole.Consumer,
            })));
        dialogs.WaitForAssertion(() => Assert.Contains(groups.Single(x => x.GroupId == member.SourceId).Name!, dialogs.Markup));

        // A restart reads the same groups.
        var reloaded = ActivatorUtilities.CreateInstance<AutoflowManager>(Services);
        await reloaded.LoadAsync();
        var again = reloaded.Flows.Single();
        await again.Counter.RefreshAsync(again);
        Assert.Equal(flow.Counter.Group, again.Counter.Group);
    }

    [Fact]
    public async Task ImportedGroupsWaitForTheFilterAndTheDetailDialogAllowsOnlyTheGroupShown()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 1);
        var dialogs = Render<FluentDialogProvider>();
        var tasks = Render<CustomTaskView>(p => p.Add(x => x.Flow, flow));
        tasks.FindAll("fluent-button").Single(x => x.TextContent.Contains("创建任务")).Click();
        dialogs.WaitForAssertion(() => Assert.Contains("导入小组", dialogs.Markup));
        dialogs.Find("fluent-radio-group").TriggerEvent("onradiochange", new RadioEventArgs { Id = dialogs.Find("fluent-radio[value=Group]").Id, Value = "Group" });
        // A group name, a group id, and a name the platform cannot have.
        dialogs.Find("fluent-textarea").Change("@camping_club\n#1000000123\nbad name!");
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("action.confirm")).Click();
        tasks.FindAll("fluent-button").First(x => x.TextContent.Trim() == "已完成").Click();
        tasks.WaitForAssertion(() => Assert.Contains("导入小组", tasks.Markup), TimeSpan.FromSeconds(10));

        var view = Render<GroupDataView>(p => p.Add(x => x.Flow, flow));
        view.WaitForAssertion(() => Assert.Contains("待筛选 (2)", view.Markup));
        view.WaitForAssertion(() => Assert.Equal(2, view.FindAll("tbody tr").Count));
        var shown = view.FindAll("tbody tr")[0].TextContent;
        view.FindAll("tbody tr")[0].Click();
        dialogs.WaitForAssertion(() => Assert.Contains("这是我的目标群组", dialogs.Markup));
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("这是我的目标群组")).Click();
        view.WaitForAssertion(() => Assert.Contains("已通过 (1)", view.Markup));
        Assert.Contains("待筛选 (1)", view.Markup);
        await using (var db = flow.CreateEventDbContext())
        {
            var group = await db.GroupFilterStates.SingleAsync(x => x.FilterStatus == FilterStatus.Allow);
            Assert.Contains(group.GroupId.ToString(), shown);
            Assert.Equal(1, await db.CustomTaskTargets.CountAsync(x => x.Status == AutoflowCustomTaskStatus.Failed));
        }

        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("导出")).Click();
        var exports = Path.Combine(_folder, "exports");
        view.WaitForAssertion(() => Assert.Single(Directory.GetFiles(exports, "*.csv")));
        Assert.Equal(2, File.ReadAllLines(Directory.GetFiles(exports).Single()).Length);

        // Opened with a group's id alone, the dialog allows that group too.
        long pending;
        await using (var db = flow.CreateEventDbContext())
            pending = (await db.GroupFilterStates.SingleAsync(x => x.FilterStatus != FilterStatus.Allow)).GroupId;
        _ = dialogs.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowDialogAsync<GroupDetailDialog>(o =>
            o.Parameters.Add(nameof(GroupDetailDialog.Content), new GroupDetailDialog.GroupDetailDialogOptions { Flow = flow, GroupId = pending })));
        dialogs.WaitForAssertion(() => Assert.Contains("这是我的目标群组", dialogs.Markup));
        dialogs.FindAll("fluent-button").Single(x => x.TextContent.Contains("这是我的目标群组")).Click();
        dialogs.WaitForAssertion(() => Assert.DoesNotContain("这是我的目标群组", dialogs.Markup));
        await using (var db = flow.CreateEventDbContext())
            Assert.Equal(2, await db.GroupFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow));
    }
}
