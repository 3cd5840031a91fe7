using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Flow.DataView;
using Norvilio.Autorun.Components.Shared;
using Norvilio.Autorun.Tests.AI;
using Norvilio.Autorun.Tests.SocialSdk;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// What a finished run leaves for the user: the contact library, the accounts' usage; and a TikTok
/// flow's search against the social sites' stand-in.
/// </summary>
[Collection("browser")]
public class AutoflowDataViewTests(SocialPlatformFixture social) : BunitContext, IAsyncLifetime, IClassFixture<SocialPlatformFixture>
{
    private readonly string _folder = Directory.CreateTempSubdirectory("flowdata").FullName;
    private WebApplication _server = null!;

    public async Task InitializeAsync()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        _server = await AIClientTests.AddAIClientAsync(Services);
        Services.AddFluentUIComponents();
        Services.AddMatrix(o => o.UserDataDirectory = _folder).AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => _folder);
        social.AddClients(Services);
        Services.AddSingleton(System.Reflection.DispatchProxy.Create<Lantern.ILanternApp, Components.MainLayoutTests.NoApp>());
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    /// <summary>Runs the flow's search (and, when asked, the filter with no AI band: every contact passes the rules) to its end.</summary>
    private async Task SearchAsync(Autoflow flow, bool filter)
    {
        var parameters = AutoflowStartParameters.Create(flow.PlatformSupports);
        parameters.SetOptions(filter, false, false, false, false, false, false, false);
        parameters.ContactSearch.Types = ContactSearchType.User;
        parameters.GroupSearch.Types = GroupSearchType.None;
        flow.Start(Services.GetRequiredService<MatrixTaskScheduler>(), parameters);
        while (flow.Status != AutoflowStatus.Off)
            await Task.Delay(50);
    }

    private static AngleSharp.Dom.IElement Button<T>(IRenderedComponent<T> view, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => view.FindAll("fluent-button").Last(x => x.TextContent.Contains(text));

    [Fact]
    public async Task AUserFiltersTheContactLibraryBatchDeniesWhatItShowsAndExportsTheRest()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 1);
        await flow.UpdateAsync(x => x.BusinessFilterOptions.AIMatchThreshold = default);
        await SearchAsync(flow, true);
        int privateCount, total;
        await using (var db = flow.CreateEventDbContext())
        {
            total = await db.BusinessFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow);
            privateCount = await db.BusinessFilterStates.CountAsync(x => x.FilterStatus == FilterStatus.Allow && x.Contact.IsPrivate == true);
        }
        Assert.InRange(privateCount, 1, total - 1);

        var dialogs = Render<FluentDialogProvider>();
        var view = Render<ContactDataView>(p => p.Add(x => x.Flow, flow).Add(x => x.TargetRole, TargetRole.Business));
        view.WaitForAssertion(() => Assert.Contains($"已通过 ({total})", view.Markup));
        Button(view, "已通过").Click();
        view.WaitForAssertion(() => Assert.Contains($"共 {total} 条", view.Markup));

        // A condition set and then closed without OK is dropped: the filter opens again with none.
        Button(view, "条件查询").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("私密用户", dialogs.Markup));
        var phoneItem = dialogs.FindComponents<BoolearnConditionMenu>()[0].FindAll("fluent-menu-item")[2];
        phoneItem.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = phoneItem.Id, Checked = true });
        dialogs.WaitForAssertion(() => Assert.Contains("电话: ", dialogs.Markup));
        dialogs.FindAll("fluent-button").Last(x => x.TextContent.Contains("action.close")).Click();
        dialogs.WaitForAssertion(() => Assert.DoesNotContain("私密用户", dialogs.Markup));

        // The local filter: not private (the fourth yes/no condition, after phone, e-mail and region).
        Button(view, "条件查询").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("未设置任何筛选条件", dialogs.Markup));
        var privateMenu = dialogs.FindComponents<BoolearnConditionMenu>()[3];
        var item = privateMenu.FindAll("fluent-menu-item")[2];
        item.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = item.Id, Checked = true });
        dialogs.FindAll("fluent-button").Last(x => x.TextContent.Contains("action.ok")).Click();
        view.WaitForAssertion(() => Assert.Contains($"共 {total - privateCount} 条", view.Markup));

        // Batch: the contacts shown are denied; the private ones stay allowed.
        Button(view, "批量修改").Click();
        dialogs.WaitForAssertion(() => Assert.Contains($"{total - privateCount}</strong>", dialogs.Markup));
        var setDialog = dialogs.FindComponent<SetFilterStatusDialog>();
        await setDialog.InvokeAsync(() => setDialog.FindComponent<FluentRadioGroup<FilterStatus?>>().Instance.ValueChanged.InvokeAsync(FilterStatus.Deny));
        await setDialog.InvokeAsync(() => setDialog.FindComponent<FluentCheckbox>().Instance.ValueChanged.InvokeAsync(true));
        setDialog.FindAll("fluent-button").First(x => x.TextContent.Contains("确定")).Click();
        view.WaitForAssertion(() => Assert.Contains($"已拒绝 ({total - privateCount})", view.Markup));
        await using (var db = flow.CreateEventDbContext())
            Assert.All(await db.BusinessFilterStates.Where(x => x.FilterStatus == FilterStatus.Allow).Select(x => x.Contact.IsPrivate).ToListAsync(), x => Assert.True(x));

        Button(view, "导出").Click();
        var exports = Path.Combine(_folder, "exports");
        view.WaitForAssertion(() => Assert.Single(Directory.GetFiles(exports, "*.csv")));
        Assert.Equal(privateCount + 1, File.ReadAllLines(Directory.GetFiles(exports).Single()).Length);
    }

    [Fact]
    public async Task TheAccountUsageShowsEachAccountsSearchesOfTheLast24HoursAndOfAllTime()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 2);
        await SearchAsync(flow, false);
        var used = Services.GetRequiredService<MatrixState>().Accounts.Select(x => flow.Pool.GetAccountUsageSnapshot().Single(u => u.Account == x).Collect.Total).ToList();
        Assert.True(used.Sum() > 0);

        Render<FluentTooltipProvider>();
        var view = Render<AccountUsageView>(p => p.Add(x => x.Flow, flow));
        view.WaitForAssertion(() => Assert.Equal(2, view.FindAll("tbody tr").Count));
        // The last column is the collect count.
        Assert.Equal(used.Order(), view.FindAll("tbody tr").Select(x => int.Parse(x.QuerySelectorAll("td").Last().TextContent.Trim())).Order());
        view.FindAll("fluent-button").Single(x => x.TextContent.Contains("全部数据")).Click();
        view.WaitForAssertion(() => Assert.Equal(used.Order(), view.FindAll("tbody tr").Select(x => int.Parse(x.QuerySelectorAll("td").Last().TextContent.Trim())).Order()));
        // Sorted by level (the second column), the rows stay.
        view.FindAll("th[col-index='2'] fluent-button").Last().Click();
        view.WaitForAssertion(() => Assert.Equal(used.Order(), view.FindAll("tbody tr").Select(x => int.Parse(x.QuerySelectorAll("td").Last().TextContent.Trim())).Order()));
    }

    [Fact]
    public async Task ATikTokFlowSearchesTheSitesUsersOfItsTerms()
    {
        var flow = await AutoflowRunTests.CreateFlowAsync(Services, BusinessType.B2B, 0, SocialPlatform.TikTok);
        await Services.GetRequiredService<MatrixState>().AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.TikTok, LoginStatus = SocialLoginStatus.LoggedIn }]);
        await SearchAsync(flow, false);

        Assert.Null(flow.RunningTask);
        await using var db = flow.CreateEventDbContext();
        var bios = await db.Contacts.Select(x => x.Bio).ToListAsync();
        Assert.InRange(bios.Count, 24, 47);
        Assert.All(bios, x => Assert.Contains("camping travel", x));
        Assert.Equal(bios.Count, (await db.Reports.SingleAsync()).SearchCount);
    }
}
