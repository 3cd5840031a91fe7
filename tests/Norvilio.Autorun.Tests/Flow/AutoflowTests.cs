using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Flow;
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
        dialogs.FindAll("fluent-button").First(x => x.TextContent.Contains("action.confirm")).Click();

        list.WaitForAssertion(() => Assert.NotNull(selected));
        Assert.Equal((SocialPlatformId.Virtual, "外贸灯具"), (selected!.PlatformId, selected.BusinessScope.Name));
        Assert.Contains("外贸灯具", list.Markup);
        var page = Render<Norvilio.Autorun.Components.Pages.Flow>(p => p.Add(x => x.Id, selected.Id));
        Assert.Same(selected, flows.CurrentFlow);
        Assert.Contains("启动 AI 自动化任务", page.Markup);
        Assert.Equal([selected.Id], (await ReloadAsync()).Flows.Select(x => x.Id));
    }

    /// <summary>A second manager over the same databases, as after a restart.</summary>
    private async Task<AutoflowManager> ReloadAsync()
    {
        var manager = ActivatorUtilities.CreateInstance<AutoflowManager>(Services);
        await manager.LoadAsync();
        return manager;
    }
}
