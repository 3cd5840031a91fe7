using System.Security.Cryptography;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Identity;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Components;
using Norvilio.ObjectStorage.Components.Resources;
using Norvilio.ObjectStorage.Components.Uploader;
using Norvilio.ObjectStorage.Services;
using SourceGeneration.ActionDispatcher;
using ServerApp = StandIn.Server.ServerApp;
using Store = StandIn.Server.Store;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.ObjectStorage;

/// <summary>
/// The resource library's screens against the stand-in server, signed in as amy; boss manages the
/// templates (and so the public resources). The upload module's side is played by the test.
/// </summary>
public class ResourceLibraryTests : BunitContext, IAsyncLifetime
{
    WebApplication _server = null!;
    BunitJSModuleInterop _module = null!;
    IRenderedComponent<FluentProviders> _dialogs = null!;
    ObjectStorageState _state = null!;
    readonly List<string> _errors = [];

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0", "--TemplateManagers=boss@example.com"]);
        await _server.StartAsync();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        AddServices(Services, "amy@example.com", new UserInfo());
        Services.AddFluentUIComponents().AddSingleton<IJSRuntime>(new SerialJSRuntime(JSInterop.JSRuntime));
        _module = JSInterop.SetupModule(FileUploadProvider.ModulePath);
        _module.SetupVoid("invokeManagerMethod", _ => true).SetVoidResult();
        Services.GetRequiredService<IActionSubscriber>().Subscribe<ActionEventMessage>(x => _errors.Add(x.Message));
        _dialogs = Render<FluentProviders>();
        _state = Services.GetRequiredService<ObjectStorageState>();
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
    }

    /// <summary>The app's services for a user signed up on the stand-in server.</summary>
    IServiceCollection AddServices(IServiceCollection services, string userName, UserInfo user)
    {
        var store = _server.Services.GetRequiredService<Store>();
        store.SignUp(userName, "abc123", store.SendCode(userName, 1), null);
        var token = store.SignIn("password", userName, "abc123", Guid.NewGuid(), null, null).AccessToken;
        var address = _server.Urls.First();
        services.AddLogging().AddCompositeLocalization().AddLocalizationCommonResource().AddActionDispatcher().AddApiErrorHandler();
        services.AddIdentityClient(o => o.BaseAddress = address, s => { s.AccessToken = token; s.User = user; });
        return services.AddObjectStorageClient(o => o.BaseAddress = address).AddObjectStorageComponent();
    }

    /// <summary>Stores files and makes them resources of the state's user, as the upload dialog does.</summary>
    static async Task SeedAsync(IServiceProvider services, OssResourceStorageType type, params string[] names)
    {
        var oss = services.GetRequiredService<IOssUploadService>();
        foreach (var name in names)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(name);
            var hash = Convert.ToHexStringLower(SHA256.HashData(bytes));
            var media = name.EndsWith(".mp4") ? OssMediaType.Video : OssMediaType.Image;
            var init = await oss.UploadInitAsync(new() { FileName = name, Hash = hash, TotalSize = bytes.Length, MediaType = media, StorageType = type == OssResourceStorageType.Public ? ObjectStorageType.PublicResource : ObjectStorageType.PersonalResource });
            using (var http = new HttpClient())
                (await http.PutAsync(init.Url, new ByteArrayContent(bytes))).EnsureSuccessStatusCode();
            await services.GetRequiredService<ObjectStorageState>().CreateResourceAsync(type, null,
                [new OssMediaFile { UploadId = init.UploadId, Content = new() { FileName = name, Hash = hash, MediaType = media, Size = bytes.Length } }]);
        }
    }

    IRenderedComponent<ResourceView> RenderView(OssResourceStorageType type = OssResourceStorageType.Personal)
    {
        var view = Render<ResourceView>(p => p.Add(x => x.StorageType, type));
        view.WaitForAssertion(() => Assert.Equal(LoadState.Loaded, _state.LoadState));
        return view;
    }

    static void Click<T>(IRenderedComponent<T> root, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => root.WaitForElements("fluent-button").Last(x => x.TextContent.Trim() == text).Click();

    static string[] Cards(IRenderedComponent<ResourceView> view)
        => [.. view.FindComponents<ResourceCard>().Select(x => x.Instance.Resource.Content.FileName)];

    /// <summary>Answers the picker with these files; each is hashed when asked.</summary>
    List<(FileUploadTask Task, byte[] Bytes)> Pick(params (string Name, string Content)[] files)
    {
        var picked = files.Select(x => (Task: new FileUploadTask { ProviderId = Provider.ProviderId, FileName = x.Name, FileType = "image/png", FileSize = x.Content.Length }, Bytes: System.Text.Encoding.UTF8.GetBytes(x.Content))).ToList();
        _module.Setup<FileUploadTask[]>("invokeManagerMethod", x => x.Arguments[1] is "createUploadTasks")
            .SetResult([.. picked.Select(x => x.Task)]);
        return picked;
    }

    FileUploadProvider Provider => _dialogs.FindComponent<FileUploadProvider>().Instance;

    /// <summary>The upload module's call of this method for this task, once made.</summary>
    async Task<IReadOnlyList<object?>> CallAsync(string method, string taskId)
    {
        for (var i = 0; i < 300; i++, await Task.Delay(50))
            lock (SerialJSRuntime.Gate)
                if (_module.Invocations["invokeManagerMethod"].Where(x => x.Arguments[1] as string == method && x.Arguments[2] as string == taskId)
                        .Select(x => x.Arguments).LastOrDefault() is { } arguments)
                    return arguments;
        throw new TimeoutException(method);
    }

    async Task HashAsync((FileUploadTask Task, byte[] Bytes) file)
    {
        await CallAsync("computeHash", file.Task.Id);
        Provider.OnHashCompleted(file.Task.Id, Convert.ToHexStringLower(SHA256.HashData(file.Bytes)), null!);
    }

    [Fact]
    public async Task UploadedFilesShowTheirProgressAndBecomeCards()
    {
        var view = RenderView();
        Click(view, "上传");
        var files = Pick(("a.png", "picture a"), ("b.png", "picture b"));
        Click(_dialogs, "上传");

        foreach (var file in files)
        {
            await HashAsync(file);
            var url = (string)(await CallAsync("startUpload", file.Task.Id))[3]!;
            Provider.OnUploadProgress(file.Task.Id, 40, null!);
            _dialogs.WaitForAssertion(() => Assert.Contains("40 %", _dialogs.Markup));
            using (var http = new HttpClient())
                (await http.PutAsync(url, new ByteArrayContent(file.Bytes))).EnsureSuccessStatusCode();
            Provider.OnUploadCompleted(file.Task.Id);
        }

        view.WaitForAssertion(() => Assert.Equal(["a.png", "b.png"], Cards(view).Order()));
    }

    [Fact]
    public async Task EmptyAndTwiceChosenFilesAreRefusedWithTheirMessages()
    {
        Click(RenderView(), "上传");
        var files = Pick(("empty.png", ""), ("c.png", "same"), ("d.png", "same"));
        Click(_dialogs, "上传");

        foreach (var file in files)
            await HashAsync(file);

        _dialogs.WaitForAssertion(() => Assert.Equal(["上传失败：文件为空", "上传失败：文件已存在"], _errors.Order()));
        Assert.Equal(2, _dialogs.FindComponents<FileUploadItem>().Count(x => x.Instance.Task.Status == FileUploadTaskStatus.Faulted));
    }

    [Fact]
    public async Task ANewCategoryTakesAMovedResourceAndFiltersTheCardsAndACardIsDeleted()
    {
        await SeedAsync(Services, OssResourceStorageType.Personal, "a.png", "b.png", "c.mp4");
        var view = RenderView();
        Click(view, "新建分类");
        await _dialogs.InvokeAsync(() => _dialogs.FindComponent<FluentTextInput>().Instance.ValueChanged.InvokeAsync("产品"));
        Click(_dialogs, "创建");
        _dialogs.WaitForAssertion(() => Assert.Single(_state.GetResourceCategories(OssResourceStorageType.Personal)));

        Click(view, "移动");
        var list = _dialogs.FindComponent<FluentListbox<OssResource, OssResource>>();
        await _dialogs.InvokeAsync(() => list.Instance.SelectedItemsChanged.InvokeAsync([.. _state.Resources.Where(x => x.Content.FileName == "b.png")]));
        var categories = _dialogs.FindComponent<ResourceCategoryList>();
        await _dialogs.InvokeAsync(() => categories.Instance.SelectedItemChanged.InvokeAsync(new ResourceFilter { CategoryId = _state.Categories[0].Id }));
        Click(_dialogs, "移动");

        var filter = view.FindComponent<ResourceCategoryList>().Instance;
        view.WaitForAssertion(() => Assert.Equal(_state.Categories[0].Id, _state.Resources.Single(x => x.Content.FileName == "b.png").CategoryId));
        await view.InvokeAsync(() => filter.SelectedItemChanged.InvokeAsync(new ResourceFilter { CategoryId = _state.Categories[0].Id }));
        Assert.Equal(["b.png"], Cards(view));
        await view.InvokeAsync(() => filter.SelectedItemChanged.InvokeAsync(new ResourceFilter { CategoryId = 0, MediaType = OssMediaType.Image }));
        Assert.Equal(["a.png"], Cards(view));

        var delete = view.FindComponents<ResourceCard>()[0].FindAll("fluent-menu-item").Last();
        delete.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = delete.Id });
        Click(_dialogs, "删除");
        view.WaitForAssertion(() => Assert.Empty(Cards(view)));
        Assert.Equal(["b.png", "c.mp4"], (await Services.GetRequiredService<IOssResourceService>().GetResourcesAsync(default)).Resources.Select(x => x.FileName).Order());
    }

    [Fact]
    public async Task PublicResourcesOfTheManagerAreSeenButNotChangedByOthers()
    {
        await using var boss = AddServices(new ServiceCollection(), "boss@example.com", new UserInfo { Permissions = [UserPermissions.OneSiteTemplateManagedPermission] }).BuildServiceProvider();
        await boss.GetRequiredService<ObjectStorageState>().LoadAsync();
        await SeedAsync(boss, OssResourceStorageType.Public, "template.png");

        var view = RenderView(OssResourceStorageType.Public);

        Assert.Equal(["template.png"], Cards(view));
        Assert.All(view.FindComponents<FluentButton>(), x => Assert.True(x.Instance.Disabled));
        await Assert.ThrowsAnyAsync<Exception>(() => _state.DeleteResourcesAsync([.. _state.Resources]));
    }

    [Fact]
    public async Task TheSelectDialogGivesThePickedResourceToItsCaller()
    {
        await SeedAsync(Services, OssResourceStorageType.Personal, "a.png", "b.mp4");
        await _state.LoadAsync();
        var dialogs = Services.GetRequiredService<IDialogService>();

        var picking = _dialogs.InvokeAsync(() => dialogs.SelectMediaAsync("选择", new ResourceSelectDialog.SelectParameters { MediaType = OssMediaType.Image }));
        var list = _dialogs.WaitForComponent<FluentListbox<OssResource, OssResource?>>();
        Assert.Equal(["a.png"], list.Instance.Items!.Select(x => x.Content.FileName));
        await _dialogs.InvokeAsync(() => list.Instance.ValueChanged.InvokeAsync(list.Instance.Items!.Single()));
        Click(_dialogs, "确定");

        Assert.Equal("a.png", Assert.Single(await picking).Content.FileName);
    }
}
