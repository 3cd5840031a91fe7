using System.Reflection;
using Bunit;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.Autorun.Components.Tracking;
using Norvilio.Components.Hybrid;
using Norvilio.EventBus;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Notifications.Components;
using Norvilio.SocialSdk;
using SourceGeneration.ActionDispatcher;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Components;

public class MainLayoutTests : BunitContext, IAsyncLifetime
{
    private sealed class Toasts : IAppToastManager
    {
        public readonly List<AppToastMessage> Shown = [];
        public event Action<string?>? Activated;
        public void RegisterToast(string appName, string? appIcon) { }
        public void ShowToast(AppToastMessage message) { lock (Shown) Shown.Add(message); }
    }

    public class NoApp : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => throw new NotSupportedException();
    }

    private sealed class Plan(string type, bool disabled, bool expired = false) : MatrixScheduledTask
    {
        public override string Type => type;
        protected internal override MatrixTask? CreateTask() => null;
        public Plan Init() { IsDisabled = disabled; Trigger = new IntervalTrigger { StartAt = DateTimeOffset.Now, EndAt = expired ? DateTimeOffset.Now : null, Interval = TimeSpan.FromHours(1) }; return this; }
    }

    private sealed class Run(Autoflow flow) : AutoflowTask(flow)
    {
        public override string Name => "运行";
        protected override Task ExecuteAsync() => Task.CompletedTask;
    }

    private readonly string _folder = Directory.CreateTempSubdirectory("layout").FullName;
    private readonly Toasts _toasts = new();

    public MainLayoutTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddLogging().AddActionDispatcher().AddFluentUIComponents().AddLocalization().AddSingleton<IStringLocalizer, CompositeStringLocalizer>();
        Services.AddIdentityClient(o => o.BaseAddress = "http://127.0.0.1:9", s => s.Brand = new BrandInfo { Name = "Norvilio" });
        Services.AddEventBusClient(o => o.BaseAddress = "http://127.0.0.1:9");
        Services.AddMatrix(o => o.UserDataDirectory = _folder).AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => _folder);
        Services.AddSingleton<IAppToastManager>(_toasts).AddSingleton(DispatchProxy.Create<ILanternApp, NoApp>());
        ComponentFactories.AddStub<AccountMeunButton>();
        ComponentFactories.AddStub<NotificationMenuButton>();
        ComponentFactories.AddStub<WindowControlBar>();
        ComponentFactories.AddStub<TraceConsoleWindow>();
    }

    public Task InitializeAsync() => Task.CompletedTask;

    public new Task DisposeAsync() => base.DisposeAsync().AsTask();

    /// <summary>
    /// The side bar counts the accounts and the enabled, unexpired plans of each kind, and lists the
    /// saved flows by business with their type; a finished run of a flow toasts its report; 常用工具
    /// opens its page in the layout.
    /// </summary>
    [Fact]
    public async Task SideBarCountsAndListsFlowsAndAFinishedRunToastsItsReport()
    {
        Services.GetRequiredService<AuthState>().User = new UserInfo { UserName = "u" };
        var matrix = Services.GetRequiredService<MatrixState>();
        await matrix.LoadAsync();
        await matrix.AddAccountsAsync([new MatrixAccount { Platform = SocialPlatform.Demo, Name = "a" }, new MatrixAccount { Platform = SocialPlatform.Demo, Name = "b" }]);
        await using (var db = await Services.GetRequiredService<IDbContextFactory<MatrixDbContext>>().CreateDbContextAsync())
        {
            db.BusinessScopes.Add(new BusinessScope { Name = "外贸灯具", BusinessType = BusinessType.B2B });
            await db.SaveChangesAsync();
        }
        var scopes = Services.GetRequiredService<BusinessScopeManager>();
        await scopes.LoadAsync();
        var flows = Services.GetRequiredService<AutoflowManager>();
        await flows.LoadAsync();
        var flow = await flows.CreateAsync(SocialPlatform.TikTok, scopes.BusinessScopes[0]);
        await flows.LoadAsync();
        var scheduler = Services.GetRequiredService<MatrixTaskScheduler>();
        foreach (var plan in new[] { new Plan("flow", false), new Plan("flow", false), new Plan("flow", true), new Plan("post", false), new Plan("post", false, true) })
            scheduler.Add(plan.Init());

        var layout = Render<MainLayout>();

        var items = layout.FindAll("a.fluent-navitem").Select(x => x.TextContent.Trim()).ToList();
        Assert.Contains("矩阵账号2", items);
        Assert.Contains("运营计划2", items);
        Assert.Contains("发布计划1", items);
        Assert.Contains("外贸灯具B2B", items);
        Assert.DoesNotContain("创建运营流程", items);

        // A custom task's import is no run: it toasts no report.
        await flows.Flows.Single().ImportCustomTaskAsync(scheduler, AutoflowCustomTaskType.Customer, [], false);
        var run = new Run(flows.Flows.Single());
        await scheduler.ExecuteAsync(run);
        layout.WaitForAssertion(() => Assert.Single(_toasts.Shown));
        var toast = _toasts.Shown[0];
        Assert.Equal("外贸灯具 (TikTok)", toast.Title);
        Assert.Equal($"/flow/{flow.Id}/report/{run.Id}", toast.Argument);

        Services.GetRequiredService<NavigationManager>().NavigateTo(layout.FindAll("a.fluent-navitem").Single(x => x.TextContent.Trim() == "常用工具").GetAttribute("href")!);
        var app = Render<Router>(p => p.Add(x => x.AppAssembly, typeof(MainLayout).Assembly)
            .Add(x => x.Found, route => b => { b.OpenComponent<RouteView>(0); b.AddComponentParameter(1, nameof(RouteView.RouteData), route); b.CloseComponent(); }));
        app.WaitForAssertion(() => Assert.Contains("该功能尚在开发中", app.Find(".main").TextContent));
    }
}
