using System.Reflection;
using Bunit;
using Lantern;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Autorun.Components.Business;
using Norvilio.Autorun.Components.Publish;
using Norvilio.Autorun.Components.Schedule;
using Norvilio.Autorun.Tests.AI;
using Norvilio.Autorun.Tests.Matrix;
using Norvilio.Components.Dialogs;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Automation;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Schedule;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Autorun.Tests.Business;

[Collection("browser")]
public class BusinessTests : BunitContext, IAsyncLifetime
{
    private readonly string _folder = Directory.CreateTempSubdirectory("biz").FullName;
    private WebApplication _server = null!;
    private ServiceProvider _matrix = null!;

    private static readonly UserInfo Paid = new() { Subscriptions = [new() { ModuleId = (long)SocialPlatformId.TikTok }] };

    private MatrixState State => _matrix.GetRequiredService<MatrixState>();
    private BusinessScopeManager Scopes => _matrix.GetRequiredService<BusinessScopeManager>();

    /// <summary>
    /// The matrix with its businesses, posting and AI (a stand-in server), signed in; the user is
    /// unpaid until a test says otherwise.
    /// </summary>
    public async Task InitializeAsync()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Environment.SetEnvironmentVariable("WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS", "--headless");
        Services.RemoveAll<IStringLocalizer>();
        _server = await AIClientTests.AddAIClientAsync(Services);
        _matrix = new ServiceCollection().AddLogging().AddActionDispatcher().AddSocailAutomationServices()
            .AddMatrix(o =>
            {
                o.UserDataDirectory = Path.Combine(_folder, "userdata");
                o.ScreenshotDirectory = Path.Combine(_folder, "screenshots");
                o.AvatarDirectory = Path.Combine(_folder, "avatars");
            })
            .AddMatrixDbContext(_folder).AddMatrixFlow().AddMatrixFlowDbContext(_folder, () => null)
            .AddMatrixPosting().AddMatrixPostingDbContext(_folder)
            .BuildServiceProvider();
        await State.LoadAsync();
        await Scopes.LoadAsync();
        Services.AddFluentUIComponents().AddLocalizationCommonResource();
        foreach (var type in new[] { typeof(MatrixState), typeof(BusinessScopeManager), typeof(MatrixTaskScheduler), typeof(PostingScheduleManager), typeof(AutoflowManager), typeof(IDbContextFactory<PostingDbContext>) })
        {
            Services.AddSingleton(type, _matrix.GetRequiredService(type));
        }
        Services.AddSingleton(DispatchProxy.Create<ILanternApp, AccountPageTests.NoApp>());
        Services.GetRequiredService<AuthState>().User = new UserInfo();
    }

    async Task IAsyncLifetime.DisposeAsync()
    {
        await _matrix.DisposeAsync();
        await _server.DisposeAsync();
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }

    private static Task Click(IRenderedComponent<IComponent> root, string text)
    {
        var button = root.FindComponents<FluentButton>().FirstOrDefault(x => x.FindAll("fluent-button").FirstOrDefault()?.TextContent.Trim() == text)
            ?? throw new InvalidOperationException($"No button {text} in {root.Markup}");
        return button.InvokeAsync(() => button.Instance.OnClick.InvokeAsync());
    }

    /// <summary>
    /// Clicks a button whose handler waits for the dialog it opens, and waits for that dialog.
    /// </summary>
    private static void Open<TDialog>(IRenderedComponent<IComponent> root, string text, IRenderedComponent<IComponent> dialogs) where TDialog : IComponent
    {
        var button = root.FindComponents<FluentButton>().First(x => x.FindAll("fluent-button").FirstOrDefault()?.TextContent.Trim() == text);
        _ = button.InvokeAsync(() => button.Instance.OnClick.InvokeAsync());
        dialogs.WaitForState(() => dialogs.FindComponents<TDialog>().Count > 0);
    }

    private static Task Type<T>(IRenderedComponent<IComponent> root, string value, int index = 0) where T : FluentInputBase<string>
    {
        var input = root.FindComponents<T>()[index];
        return input.InvokeAsync(() => input.Instance.ValueChanged.InvokeAsync(value));
    }

    private async Task<List<MatrixAccount>> AddAccountsAsync(params SocialPlatform[] platforms)
    {
        await State.AddAccountsAsync(platforms.Select(x => new MatrixAccount { Platform = x, Username = Guid.NewGuid().ToString("N"), Password = "pw" }));
        return State.Accounts.TakeLast(platforms.Length).ToList();
    }

    private string MediaFolder()
    {
        var folder = Directory.CreateDirectory(Path.Combine(_folder, "media")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "sunset.jpg"), new byte[20_000]);
        File.WriteAllBytes(Path.Combine(folder, "tiny.png"), new byte[100]);
        File.WriteAllBytes(Path.Combine(folder, "tour.mp4"), new byte[1_000]);
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllBytes(Path.Combine(folder, "sub", "deep.jpg"), new byte[20_000]);
        return folder;
    }

    private async Task<List<PostPublishRecord>> RecordsAsync()
    {
        await using var db = await _matrix.GetRequiredService<IDbContextFactory<PostingDbContext>>().CreateDbContextAsync();
        await db.Database.EnsureCreatedAsync();
        return await db.Records.AsNoTracking().OrderBy(x => x.Id).ToListAsync();
    }

    [Fact]
    public async Task ScopesAreCreatedEditedAndDeletedBehindTheSubscription()
    {
        Assert.True(Render<BusinessScopeView>().FindComponent<FluentButton>().Instance.Disabled);

        Services.GetRequiredService<AuthState>().User = Paid;
        var dialogs = (IRenderedComponent<IComponent>)Render<FluentDialogProvider>();
        Open<BusinessScopeCreateDialog>((IRenderedComponent<IComponent>)Render<BusinessScopeView>(), "创建业务", dialogs);
        await Type<FluentTextInput>(dialogs, "LED");
        await Type<FluentTextArea>(dialogs, "LED wall washers");
        await Click(dialogs, "AI 优化");
        await Click(dialogs, "应用");
        await Click(dialogs, "确定");
        var scope = Assert.Single(Scopes.BusinessScopes);
        Assert.Equal(("LED", "LED wall washers.", BusinessType.B2C), (scope.Name, scope.Description, scope.BusinessType));
        Assert.EndsWith($"/business/{scope.Id}", Services.GetRequiredService<NavigationManager>().Uri);

        var detail = (IRenderedComponent<IComponent>)Render<BusinessScopeDetailView>(p => p.Add(x => x.Id, scope.Id));
        Open<BusinessScopeEditDialog>(detail, "编辑", dialogs);
        await Type<FluentTextInput>(dialogs, "LED lights");
        await Click(dialogs, "确定");
        var reloaded = new BusinessScopeManager(_matrix.GetRequiredService<IDbContextFactory<Norvilio.MatrixFramework.Stores.MatrixDbContext>>());
        await reloaded.LoadAsync();
        Assert.Equal("LED lights", Assert.Single(reloaded.BusinessScopes).Name);

        Open<ConfirmDialog>(detail, "删除", dialogs);
        await Click(dialogs, "删除");
        Assert.Empty(Scopes.BusinessScopes);
        await reloaded.LoadAsync();
        Assert.Empty(reloaded.BusinessScopes);
        Assert.EndsWith("/business", Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task TemplatesAreAddedTranslatedAndImported()
    {
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        var dialogs = (IRenderedComponent<IComponent>)Render<FluentDialogProvider>();
        var messages = (IRenderedComponent<IComponent>)Render<TextTemplateView>(p => p.Add(x => x.Business, scope).Add(x => x.TemplateType, TextTemplateType.Message));
        Open<TextTemplateCreateDialog>(messages, "添加", dialogs);
        await Type<FluentTextArea>(dialogs, "你好");
        await Click(dialogs, "翻译");
        await Click(dialogs, "应用");
        await Click(dialogs, "确认");
        var template = Assert.Single(scope.TextTemplates);
        Assert.Equal(("en-US", "[en-US] 你好"), (template.GetDefault()!.Language.Name, template.GetDefaultText()));

        Open<TextTemplateDetailDialog>(messages, "查看", dialogs);
        await Type<FluentTextArea>(dialogs, "Hello there");
        await Click(dialogs, "添加");
        Assert.Equal(["en-US", "en-GB"], template.Translations.Select(x => x.Language.Name));
        await Click(dialogs, "设为默认");
        Assert.Equal("Hello there", template.GetDefaultText());
        // Once the picked language is added, the picker is made anew and shows what is translated into.
        var picker = dialogs.FindComponent<FluentSelect<System.Globalization.CultureInfo, string>>().Instance;
        await dialogs.InvokeAsync(() => picker.ValueChanged.InvokeAsync("ja"));
        await Type<FluentTextArea>(dialogs, "测试");
        await Click(dialogs, "添加");
        Assert.NotSame(picker, dialogs.FindComponent<FluentSelect<System.Globalization.CultureInfo, string>>().Instance);
        await Type<FluentTextArea>(dialogs, "测试");
        await Click(dialogs, "翻译");
        Assert.Contains($"[{dialogs.Find("fluent-option[selected]").GetAttribute("value")}] 测试", dialogs.Markup);
        var detail = dialogs.FindComponent<TextTemplateDetailDialog>();
        await detail.InvokeAsync(() => detail.Instance.DialogInstance!.CancelAsync());

        var posts = (IRenderedComponent<IComponent>)Render<TextTemplateView>(p => p.Add(x => x.Business, scope).Add(x => x.TemplateType, TextTemplateType.Post));
        Open<TextTemplateImportDialog>(posts, "导入", dialogs);
        await Type<FluentTextArea>(dialogs, "Solar lights\n\n  Floodlights  ");
        await Click(dialogs, "确认");
        Assert.Equal(["Solar lights", "Floodlights"], scope.TextTemplates.Where(x => x.Type == TextTemplateType.Post).Select(x => x.GetDefaultText()));

        var reloaded = new BusinessScopeManager(_matrix.GetRequiredService<IDbContextFactory<Norvilio.MatrixFramework.Stores.MatrixDbContext>>());
        await reloaded.LoadAsync();
        Assert.Equal("Hello there", reloaded.BusinessScopes[0].TextTemplates[0].GetDefaultText());
    }

    [Fact]
    public async Task PickedCountriesBringTheirOfficialLanguages()
    {
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        var dialogs = (IRenderedComponent<IComponent>)Render<FluentDialogProvider>();
        var detail = (IRenderedComponent<IComponent>)Render<BusinessScopeDetailView>(p => p.Add(x => x.Id, scope.Id));
        Open<RegionSelectDialog>(detail, "设置", dialogs);
        foreach (var country in new[] { "德国", "美国" })
        {
            var box = dialogs.FindComponents<FluentCheckbox>().Single(x => x.Instance.Label == country);
            await box.InvokeAsync(() => box.Instance.ValueChanged.InvokeAsync(true));
        }
        await Click(dialogs, "确定");
        detail.WaitForAssertion(() => Assert.Equal(["en-US", "de"], scope.Languages.Select(x => x.Name)));
    }

    [Fact]
    public async Task MediaFolderCountsFirstLevelMediaOfAllowedSizes()
    {
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        await scope.AddMediaFolderAsync(MediaFolder());
        await scope.AddMediaFolderAsync(MediaFolder());
        var view = (IRenderedComponent<IComponent>)Render<MediaFolderView>(p => p.Add(x => x.Business, scope));
        Assert.Contains("图片 1", view.Markup);
        Assert.Contains("视频 1", view.Markup);

        await Click(view, "删除");
        Assert.Empty(scope.MediaFolders);
        Assert.DoesNotContain("图片 1", view.Markup);
    }

    [Fact]
    public async Task PostsFromVirtualAccountsAreRecorded()
    {
        Services.GetRequiredService<AuthState>().User = Paid;
        var accounts = await AddAccountsAsync(SocialPlatform.Demo, SocialPlatform.Demo, SocialPlatform.TikTok);
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        await scope.AddTextTemplateAsync(TextTemplateType.Post, "Bright lights", System.Globalization.CultureInfo.GetCultureInfo("en"));
        await scope.AddMediaFolderAsync(MediaFolder());
        var dialogs = (IRenderedComponent<IComponent>)Render<FluentDialogProvider>();
        _ = dialogs.InvokeAsync(() => Services.GetRequiredService<IDialogService>().ShowDialogAsync<BusinessPublishDialog>(o =>
            o.Parameters.Add("Content", new BusinessPublishDialogOptions
            {
                Business = scope,
                PublishParameters = new PostPublishParameters
                {
                    Accounts = [.. accounts.Select(x => x.Id)],
                    Options = { [SocialPlatformId.TikTok] = new() { PublishMode = PostPublishMode.VideoOnly } },
                },
                IsEditMode = false,
            })));
        dialogs.WaitForState(() => dialogs.FindComponents<BusinessPublishDialog>().Count > 0);
        await Click(dialogs, "开始发布");
        var scheduler = State.TaskState;
        await WaitAsync(() => scheduler.RunningTasks.Count == 0);

        var records = (await RecordsAsync()).ToDictionary(x => x.AccountId);
        Assert.All(accounts.Take(2), x => Assert.True(records[x.Id].Success, records[x.Id].ErrorMessage));
        Assert.All(accounts.Take(2), x => Assert.Equal(PostPublishMode.RandomLocalMedia, records[x.Id].PublishMode));
        Assert.Equal((false, SimulateErrorCode.NotSupported), (records[accounts[2].Id].Success, records[accounts[2].Id].ErrorCode));
        Render<FluentTooltipProvider>();
        var history = Render<PostView>();
        history.WaitForState(() => history.FindAll(".fluent-card").Count == 3);
        Assert.Contains("发布成功", history.Markup);
    }

    [Fact]
    public async Task ScheduledPostFiresOnItsTriggerAndComesBackAfterARestart()
    {
        var accounts = await AddAccountsAsync(SocialPlatform.Demo);
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        await scope.AddTextTemplateAsync(TextTemplateType.Post, "Bright lights", System.Globalization.CultureInfo.GetCultureInfo("en"));
        var dialogs = (IRenderedComponent<IComponent>)Render<FluentDialogProvider>();
        Render<FluentTooltipProvider>();
        var view = Render<ScheduledPublishTaskView>();

        // A user creates the plan: the business picked in the dialog, its account, every 5 minutes.
        Open<ScheduledPublishTaskDialog>((IRenderedComponent<IComponent>)view, "创建计划", dialogs);
        var business = dialogs.FindComponents<FluentMenuItem>().Single(x => x.Markup.Contains("LED"));
        await business.InvokeAsync(() => business.Instance.OnClick.InvokeAsync());
        Open<BusinessPublishDialog>(dialogs, "设置发布参数", dialogs);
        Open<AccountMultipleSelectDialog>(dialogs, "添加", dialogs);
        var picker = dialogs.FindComponent<AccountSelectView>();
        await picker.InvokeAsync(() => picker.Instance.SelectedItemsChanged.InvokeAsync([accounts[0]]));
        await Click((IRenderedComponent<IComponent>)dialogs.FindComponent<AccountMultipleSelectDialog>(), "确定");
        await Click((IRenderedComponent<IComponent>)dialogs.FindComponent<BusinessPublishDialog>(), "确定");
        var trigger = dialogs.FindComponent<ScheduleTaskBaseView>();
        await trigger.InvokeAsync(() => trigger.FindComponent<FluentRadioGroup<ScheduleTaskBaseView.ScheduleTriggerType>>().Instance.ValueChanged.InvokeAsync(ScheduleTaskBaseView.ScheduleTriggerType.Interval));
        await trigger.InvokeAsync(() => trigger.FindComponent<FluentNumberInput<int>>().Instance.ValueChanged.InvokeAsync(5));
        Assert.False(dialogs.FindComponents<FluentButton>().Single(x => x.Markup.Contains("确定")).Instance.Disabled);
        await Click(dialogs, "确定");
        var plan = Assert.IsType<PostingScheduledTask>(Assert.Single(State.TaskState.ScheduledTasks));
        view.WaitForAssertion(() => Assert.Contains("每隔 5 分钟", view.Markup));

        var scheduler = State.TaskState;
        scheduler.Tick(plan.NextAt!.Value);
        await WaitAsync(() => scheduler.RunningTasks.Count == 0 && plan.ExecutedCount == 1);
        var record = Assert.Single(await RecordsAsync());
        Assert.True(record.Success, record.ErrorMessage);
        Assert.Equal((plan.Id, "Bright lights"), (record.ScheduleTaskId, record.TextContent));

        var card = view.FindComponent<FluentCard>();
        _ = card.InvokeAsync(() => card.Instance.OnClick.InvokeAsync());
        dialogs.WaitForState(() => dialogs.FindComponents<ScheduledPublishTaskDialog>().Count > 0);
        await Click(dialogs, "暂停计划");
        Assert.True(plan.IsDisabled);
        view.WaitForState(() => view.Markup.Contains("已禁用或过期"));
        await Click((IRenderedComponent<IComponent>)view, "发布历史");
        view.WaitForAssertion(() => Assert.Contains("发布成功", view.FindComponent<PostView>().Markup));

        var restarted = new ServiceCollection().AddLogging().AddActionDispatcher()
            .AddMatrix(o => o.UserDataDirectory = Path.Combine(_folder, "userdata"))
            .AddMatrixDbContext(_folder).AddMatrixPosting().AddMatrixPostingDbContext(_folder).BuildServiceProvider();
        await restarted.GetRequiredService<MatrixState>().LoadAsync();
        await restarted.GetRequiredService<BusinessScopeManager>().LoadAsync();
        await restarted.GetRequiredService<PostingScheduleManager>().LoadAsync();
        var again = Assert.IsType<PostingScheduledTask>(Assert.Single(restarted.GetRequiredService<MatrixTaskScheduler>().ScheduledTasks));
        Assert.Equal((1, 5d, scope.Id, true), (again.ExecutedCount, ((IntervalTrigger)again.Trigger).Interval.TotalMinutes, again.BusinessScope.Id, again.IsDisabled));
        Assert.Equal([accounts[0].Id], again.StartParameters.Accounts);
    }

    [Fact]
    public async Task ThePublishMenuListsABusinessCreatedAfterItRenderedWhenItOpens()
    {
        var menu = Render<PublishMenuButton>();
        await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        menu.Find("fluent-menu-button").Click();
        Assert.Contains("LED", menu.FindComponent<FluentMenuItem>().Markup);
    }

    /// <summary>
    /// A platform counts as a target once one of its accounts is picked and it has a mode; virtual
    /// accounts count without one.
    /// </summary>
    [Fact]
    public async Task PublishDialogCountsPlatformsWithAModeAndVirtualAccounts()
    {
        Services.GetRequiredService<AuthState>().User = Paid;
        var accounts = await AddAccountsAsync(SocialPlatform.TikTok, SocialPlatform.Demo);
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        await scope.AddMediaFolderAsync(MediaFolder());
        async Task<bool> PublishDisabled(PostPublishMode tiktok, params MatrixAccount[] picked)
        {
            var dialog = Render<BusinessPublishDialog>(p => p.Add(x => x.Content, new BusinessPublishDialogOptions
            {
                Business = scope,
                PublishParameters = new PostPublishParameters { Accounts = [.. picked.Select(x => x.Id)] },
                IsEditMode = true,
            }));
            var menu = dialog.FindComponent<PlatformPublishOptionsMenu>();
            await menu.InvokeAsync(() => menu.Instance.ValueChanged.InvokeAsync(tiktok));
            return dialog.FindComponents<FluentButton>().Single(x => x.Markup.Contains("确定")).Instance.Disabled;
        }

        Assert.True(await PublishDisabled(PostPublishMode.None, accounts[0]));
        Assert.False(await PublishDisabled(PostPublishMode.VideoOnly, accounts[0]));
        Assert.False(await PublishDisabled(PostPublishMode.VideoOnly, accounts[1]));
        Assert.True(await PublishDisabled(PostPublishMode.None, accounts[1]));
    }

    [Fact]
    public async Task EachModePicksItsMediaAndFailsWithoutIt()
    {
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        await scope.AddTextTemplateAsync(TextTemplateType.Post, "Bright lights", System.Globalization.CultureInfo.GetCultureInfo("en"));
        Assert.Equal(SimulateErrorCode.NoContent,
            Assert.Throws<SimulateException>(() => PostPublishContent.Pick(scope, PostPublishMode.ImageOnly, false)).Code);
        var text = PostPublishContent.Pick(scope, PostPublishMode.RandomLocalMedia, false);
        Assert.Equal(("Bright lights", 0), (text.Text, text.Files.Count));

        await scope.AddMediaFolderAsync(MediaFolder());
        Assert.Empty(PostPublishContent.Pick(scope, PostPublishMode.TextOnly, false).Files);
        Assert.EndsWith("sunset.jpg", Assert.Single(PostPublishContent.Pick(scope, PostPublishMode.ImageOnly, false).Files));
        var video = PostPublishContent.Pick(scope, PostPublishMode.VideoOnly, true);
        Assert.Equal("tour", video.Text);
        Assert.EndsWith("tour.mp4", Assert.Single(video.Files));
        Assert.Single(PostPublishContent.Pick(scope, PostPublishMode.RandomLocalMedia, false).Files);

        var parameters = new PostPublishParameters { Options = { [SocialPlatformId.TikTok] = new() { PublishMode = PostPublishMode.VideoOnly } } };
        Assert.Equal((PostPublishMode.VideoOnly, PostPublishMode.None, PostPublishMode.RandomLocalMedia),
            (parameters.GetMode(SocialPlatformId.TikTok), parameters.GetMode(SocialPlatformId.Facebook), parameters.GetMode(SocialPlatformId.Virtual)));
    }

    [Fact]
    public async Task AFailedPostIsRecordedWithItsReason()
    {
        var accounts = await AddAccountsAsync(SocialPlatform.Demo);
        var scope = await Scopes.CreateAsync("LED", BusinessType.B2B, "LED");
        var task = new SocialBrowserPublishPostTask(accounts[0], scope, PostPublishMode.ImageOnly, false, false, 7);
        await State.TaskState.ExecuteAsync(task);

        Assert.Equal(MatrixTaskStatus.Failed, task.Status);
        var record = Assert.Single(await RecordsAsync());
        Assert.Equal((false, SimulateErrorCode.NoContent, 7L, accounts[0].Id), (record.Success, record.ErrorCode, record.ScheduleTaskId, record.AccountId));
        Assert.Contains("图片", record.ErrorMessage);
    }

    private static async Task WaitAsync(Func<bool> done)
    {
        for (var i = 0; i < 600 && !done(); i++)
        {
            await Task.Delay(100);
        }
        Assert.True(done());
    }
}
