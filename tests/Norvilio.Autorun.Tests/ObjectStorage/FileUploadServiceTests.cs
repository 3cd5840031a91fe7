using System.Security.Cryptography;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Norvilio.Identity;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Components;
using Norvilio.ObjectStorage.Services;
using SourceGeneration.ActionDispatcher;
using StandIn.Server;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.ObjectStorage;

/// <summary>
/// The upload service and its provider against the stand-in server; the JS module's side (picking,
/// hashing, sending the bytes) is played by the test.
/// </summary>
public class FileUploadServiceTests : BunitContext, IAsyncLifetime
{
    WebApplication _server = null!;
    BunitJSModuleInterop _module = null!;
    FileUploadProvider _provider = null!;
    FileUploadService _service = null!;

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0"]);
        await _server.StartAsync();
        var store = _server.Services.GetRequiredService<Store>();
        store.SignUp("oss@example.com", "abc123", store.SendCode("oss@example.com", 1), null);
        var token = store.SignIn("password", "oss@example.com", "abc123", Guid.NewGuid(), null, null).AccessToken;
        var address = _server.Urls.First();
        Services.RemoveAll<IStringLocalizer>();
        Services.AddLogging().AddCompositeLocalization().AddActionDispatcher();
        Services.AddApiErrorHandler();
        Services.AddIdentityClient(options => options.BaseAddress = address, state => state.AccessToken = token);
        Services.AddObjectStorageClient(options => options.BaseAddress = address);
        Services.AddObjectStorageComponent().AddSingleton<IJSRuntime>(new SerialJSRuntime(JSInterop.JSRuntime));
        _module = JSInterop.SetupModule(FileUploadProvider.ModulePath);
        _module.SetupVoid("createManager", _ => true).SetVoidResult();
        _module.SetupVoid("invokeManagerMethod", _ => true).SetVoidResult();
        _provider = Render<FileUploadProvider>().Instance;
        _service = Services.GetRequiredService<FileUploadService>();
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
    }

    async Task<IReadOnlyList<FileUploadTask>> PickAndStartAsync(params FileUploadTask[] picked)
    {
        foreach (var task in picked)
            task.ProviderId = _provider.ProviderId;
        _module.Setup<FileUploadTask[]>("invokeManagerMethod", x => x.Arguments[1] is "createUploadTasks").SetResult(picked);
        var tasks = await _service.PickFilesAsync(ObjectStorageType.PersonalResource);
        foreach (var task in tasks)
            _service.StartTask(task);
        return tasks;
    }

    IEnumerable<object?[]> Calls(string method)
    {
        lock (SerialJSRuntime.Gate)
            return [.. _module.Invocations["invokeManagerMethod"].Where(x => x.Arguments[1] as string == method).Select(x => x.Arguments.Skip(2).ToArray())];
    }

    static async Task UntilAsync(Func<bool> condition)
    {
        for (var i = 0; i < 300 && !condition(); i++)
            await Task.Delay(50);
        Assert.True(condition());
    }

    [Fact]
    public async Task APickedFileIsHashedSentToTheServerAndBecomesAResource()
    {
        var bytes = "a picture"u8.ToArray();
        var hash = Convert.ToHexStringLower(SHA256.HashData(bytes));
        var task = (await PickAndStartAsync(new FileUploadTask { Id = "t1", FileName = "a.png", FileSize = bytes.Length, FileType = "image/png" }))[0];

        await UntilAsync(() => Calls("computeHash").Any());
        _provider.OnHashCompleted("t1", hash, null!);
        await UntilAsync(() => Calls("startUpload").Any());
        var url = (string)Calls("startUpload").Single()[1]!;
        using (var http = new HttpClient())
            (await http.PutAsync(url, new ByteArrayContent(bytes))).EnsureSuccessStatusCode();
        _provider.OnUploadCompleted("t1");

        Assert.Equal(FileUploadTaskStatus.RanToComplation, task.Status);
        Assert.Equal(bytes, _server.Services.GetRequiredService<StandIn.Server.ObjectStorage>().GetFile(hash));
        var resources = Services.GetRequiredService<IOssResourceService>();
        await resources.CreateResourceAsync(new() { UploadIds = [task.UploadId] }, default);
        var stored = Assert.Single((await resources.GetResourcesAsync(default)).Resources);
        Assert.Equal(("a.png", hash, bytes.Length), (stored.FileName, stored.Hash, stored.Size));
    }

    [Fact]
    public async Task AtMostThreeRunAndAFailedUploadGivesItsSlotToTheNext()
    {
        var tasks = await PickAndStartAsync([.. Enumerable.Range(1, 4).Select(i => new FileUploadTask { Id = $"t{i}", FileName = $"{i}.png" })]);

        await UntilAsync(() => Calls("computeHash").Count() == 3);
        await Task.Delay(200);
        Assert.Equal(FileUploadTaskStatus.WaitingToRun, tasks[3].Status);

        var hashed = (string)Calls("computeHash").First()[0]!;
        _provider.OnUploadProgress(hashed, 40, "network_error");

        var failed = tasks.Single(x => x.Id == hashed);
        Assert.Equal((FileUploadTaskStatus.Faulted, 40d, "网络错误，上传失败"), (failed.Status, failed.Progress, failed.Error));
        await UntilAsync(() => Calls("computeHash").Count() == 4);
        Assert.Equal(FileUploadTaskStatus.Running, tasks[3].Status);
    }
}
