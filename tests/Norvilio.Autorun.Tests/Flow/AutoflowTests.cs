using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
using Norvilio.Autorun.Components.Flow.Settings;
using Norvilio.Autorun.Tests.AI;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Stores;
using Norvilio.SocialSdk;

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
    private async Task<AutoflowManager> LoadAsync(bool paid = true, string description = "LED 显示屏，户外广告")
    {
        Services.GetRequiredService<AuthState>().User = paid
            ? new UserInfo { Subscriptions = [new() { ModuleId = (long)SocialPlatformId.TikTok }] }
            : new UserInfo();
        await Services.GetRequiredService<MatrixState>().LoadAsync();
        await using (var db = await Services.GetRequiredService<IDbContextFactory<MatrixDbContext>>().CreateDbContextAsync())
        {
            db.BusinessScopes.Add(new BusinessScope { Name = "外贸灯具", Description = description, BusinessType = BusinessType.B2B });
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
