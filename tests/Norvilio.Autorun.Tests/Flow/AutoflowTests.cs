using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Flow.Settings;
using Norvilio.Autorun.Components.Shared;
using Norvilio.Autorun.Tests.AI;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Stores;
using Norvilio.SocialSdk;
using Welrevel.GeoNames;

namespace Norvilio.Autorun.Tests.Flow;

public class AutoflowTests : BunitContext, IAsyncLifetime
{
    private readonly string _folder = Directory.CreateTempSubdirectory("flow").FullName;
    private WebApplication _server = null!;

    public async Task InitializeAsync()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        _server = await AIClientTests.AddAIClientAsync(Services);
        Services.AddFluentUIComponents();
        Services.AddMatrix(o => o.UserDataDirectory = _folder).AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => _folder);
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    /// <summary>The user (paid for TikTok, in test code only) and a business; the flows loaded.</summary>
    private async Task<AutoflowManager> LoadAsync(bool paid = true, string description = "LED 显示屏，户外广告", BusinessType type = BusinessType.B2B)
    {
        Services.GetRequiredService<AuthState>().User = paid
            ? new UserInfo { Subscriptions = [new() { ModuleId = (long)SocialPlatformId.TikTok }] }
            : new UserInfo();
        await Services.GetRequiredService<MatrixState>().LoadAsync();
        await using (var db = await Services.GetRequiredService<IDbContextFactory<MatrixDbContext>>().CreateDbContextAsync())
        {
            db.BusinessScopes.Add(new BusinessScope { Name = "外贸灯具", Description = description, BusinessType = type });
            await db.SaveChangesAsync();
        }
        await Services.GetRequiredService<BusinessScopeManager>().LoadAsync();
        var flows = Services.GetRequiredService<AutoflowManager>();
        await flows.LoadAsync();
        return flows;
    }

    [Fact]
    public async Task APaidUserCreatesAFlowOnTheVirtualPlatformAndOpensIt()
    {
        var flows = await LoadAsync();
        var dialogs = Render<FluentDialogProvider>();
        Autoflow? selected = null;
        var list = Render<AutoflowListView>(p => p.Add(x => x.SelectedItemChanged, (Autoflow x) => selected = x));

        list.Find("fluent-button").Click();
        dialogs.WaitForAssertion(() => Assert.Equal(["演示", "TikTok"], dialogs.FindAll("button .text-sm").Select(x => x.TextContent)));
        dialogs.FindAll("button")[0].Click();
        dialogs.FindAll("button").Single(x => x.TextContent.Contains("外贸灯具")).Click();
        Click(dialogs, "action.confirm");

        list.WaitForAssertion(() => Assert.NotNull(selected));
        Assert.Equal((SocialPlatformId.Virtual, "外贸灯具"), (selected!.PlatformId, selected.BusinessScope.Name));
        Assert.Contains("外贸灯具", list.Markup);
        var page = Render<Norvilio.Autorun.Components.Pages.Flow>(p => p.Add(x => x.Id, selected.Id));
        Assert.Same(selected, flows.CurrentFlow);
        Assert.Contains("启动 AI 自动化任务", page.Markup);
        Assert.Equal([selected.Id], (await ReloadAsync()).Flows.Select(x => x.Id));
    }

    [Fact]
    public async Task SearchTermsAreAddedGeneratedUntilStoppedDisabledAndDeleted()
    {
        var flows = await LoadAsync(description: string.Join("，", Enumerable.Range(1, 12).Select(x => $"户外屏{x}号")));
        var flow = await flows.CreateAsync(SocialPlatform.Demo, Services.GetRequiredService<BusinessScopeManager>().BusinessScopes[0]);
        var dialogs = Render<FluentDialogProvider>();
        var view = Render<SearchTermView>(p => p.Add(x => x.Flow, flow).Add(x => x.TermType, SearchTermType.Keyword));
        string[] Terms(bool disabled) => [.. flow.SearchTerms.Where(x => x.IsDisabled == disabled).OrderBy(x => x.Id).Select(x => $"{x.Language}:{x.Term}")];

        Click(view, "action.add");
        await dialogs.InvokeAsync(() => dialogs.FindComponent<FluentTextArea>().Instance.ValueChanged.InvokeAsync("LED, wall\nled，  "));
        await dialogs.InvokeAsync(() => dialogs.FindComponent<FluentSelect<System.Globalization.CultureInfo, string>>().Instance.ValueChanged.InvokeAsync("en-US"));
        Click(dialogs, "action.confirm");
        view.WaitForAssertion(() => Assert.Equal(["en-US:LED", "en-US:wall"], Terms(false)));

        Click(view, "AI 生成");
        view.WaitForAssertion(() => Assert.Contains("zh:户外屏1号", Terms(false)));
        Click(view, "取消生成");
        view.WaitForAssertion(() => Assert.Contains("AI 生成", view.Markup));
        var generated = Terms(false).Count(x => x.StartsWith("zh:"));
        Assert.InRange(generated, 1, 11);
        Assert.Equal([.. Enumerable.Range(1, generated).Select(x => $"zh:户外屏{x}号")], Terms(false).Skip(2));

        Click(view.FindComponents<SearchTermList>()[0], "禁用");
        view.WaitForAssertion(() => Assert.Equal(["en-US:LED", "en-US:wall"], Terms(true)));
        view.FindComponents<SearchTermList>()[1].FindAll("svg.cursor-pointer")[0].Click();
        view.WaitForAssertion(() => Assert.Single(Terms(true)));

        var reloaded = (await ReloadAsync()).Flows.Single().SearchTerms;
        Assert.Equal(Terms(true), reloaded.Where(x => x.IsDisabled).Select(x => $"{x.Language}:{x.Term}"));
        Assert.Equal(generated, reloaded.Count(x => !x.IsDisabled));
    }

    [Fact]
    public async Task AnUnpaidUserIsOfferedNoPlatformAndCannotStartAPaidPlatformsFlow()
    {
        var flows = await LoadAsync(paid: false);
        var dialogs = Render<FluentDialogProvider>();
        Click(Render<AutoflowListView>(), "新建自动化流程");
        dialogs.WaitForAssertion(() => Assert.Contains("选择平台", dialogs.Markup));
        Assert.Empty(dialogs.FindAll("button .text-sm"));

        var flow = await flows.CreateAsync(SocialPlatform.TikTok, Services.GetRequiredService<BusinessScopeManager>().BusinessScopes[0]);
        var detail = Render<AutoflowDetailView>(p => p.Add(x => x.Flow, flow));
        Assert.True(detail.FindAll("fluent-button").Single(x => x.TextContent.Contains("启动")).HasAttribute("disabled"));
    }

    [Fact]
    public async Task FiltersAndLimitsSetInTheSettingsAreKeptAfterARestart()
    {
        var flows = await LoadAsync(type: BusinessType.B2C);
        var scope = Services.GetRequiredService<BusinessScopeManager>().BusinessScopes[0];
        await scope.SetRegionsAsync([CountryCodeInfo.Map["FR"]]);
        var flow = await flows.CreateAsync(SocialPlatform.Demo, scope);
        var dialogs = Render<FluentDialogProvider>();
        var view = Render<AutoflowSettingsView>(p => p.Add(x => x.Flow, flow));
        Task Tab(string id) => view.InvokeAsync(() => view.FindComponent<FluentTabs>().Instance.ActiveTabIdChanged.InvokeAsync(id));

        await Tab("tid-business");
        Assert.Contains("法国", view.Markup);
        Click(view.FindComponent<ReviewThresholdFilterButton>(), "总是人工审核");
        Check(view.FindComponents<FilterModeMenu>()[0], 2);
        var followers = view.FindComponents<RangeConditionMenu>()[1];
        await view.InvokeAsync(() => followers.FindComponent<FluentNumberInput<int>>().Instance.ValueChanged.InvokeAsync(1000));
        followers.FindAll("fluent-button").Last().Click();
        await Tab("tid-consumer");
        Check(view.FindComponent<GenderConditionMenu>(), 2);
        await Tab("tid-concurrent");
        await view.InvokeAsync(() => view.FindComponents<SetNumberMenu>()[2].Instance.ValueChanged.InvokeAsync(3));
        view.Find("a.text-accent").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("矩阵设置", dialogs.Markup));

        var options = (await ReloadAsync()).Flows.Single().Options;
        Assert.Equal(new IntegerRange(0, 100), options.BusinessFilterOptions.AIMatchThreshold);
        Assert.Equal(FilterMode.Strict, options.BusinessFilterOptions.Region);
        Assert.Equal(new RangeCondition(FilterMode.Filter, new(1000, null)), options.BusinessFilterOptions.FollowerCount);
        Assert.Equal(new GenderCondition(FilterMode.Filter, Gender.Female), options.ConsumerFilterOptions.Gender);
        Assert.Equal(3, options.ConcurrentOptions.MaxTouchConcurrent);
    }

    private static void Check<T>(IRenderedComponent<T> menu, int index) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var item = menu.FindAll("fluent-menu-item")[index];
        item.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = item.Id, Checked = true });
    }

    private static void Click<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => cut.FindAll("fluent-button").First(x => x.TextContent.Contains(text)).Click();

    /// <summary>A second manager over the same databases, as after a restart.</summary>
    private async Task<AutoflowManager> ReloadAsync()
    {
        var manager = ActivatorUtilities.CreateInstance<AutoflowManager>(Services);
        await manager.LoadAsync();
        return manager;
    }
}
