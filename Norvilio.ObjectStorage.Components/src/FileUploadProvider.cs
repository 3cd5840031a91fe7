using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Norvilio.ObjectStorage.Components;

public sealed partial class FileUploadProvider(IJSRuntime JSRuntime, FileUploadService service) : ComponentBase, IAsyncDisposable
{
    DotNetObjectReference<FileUploadProvider> _dotNetRef = default!;
    readonly IJSRuntime _JSRuntime = JSRuntime;
    readonly FileUploadService _service = service;

    IJSObjectReference _jsModule = default!;

    [Parameter]
    public string ProviderId { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public bool KeepObjectUrl { get; set; }

    /// <summary>
    /// Loads the JS module and creates this provider's manager in it; only then does the service
    /// hand it work.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        _jsModule = await _JSRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
        _dotNetRef = DotNetObjectReference.Create(this);
        await _jsModule.InvokeVoidAsync("createManager", ProviderId, _dotNetRef, KeepObjectUrl);
        _service.RegisterProvider(this);
    }

    internal const string ModulePath = "./_content/Norvilio.ObjectStorage.Components/file-upload.js";

    /// <summary>
    /// JS hashes the task's file and reports through <see cref="OnHashCompleted"/>.
    /// </summary>
    internal Task StartHashAsync(string taskId)
        => _jsModule.InvokeVoidAsync("invokeManagerMethod", ProviderId, "computeHash", taskId).AsTask();

    /// <summary>
    /// JS sends the whole file to the url and reports progress, failure and completion.
    /// </summary>
    internal Task StartUploadAsync(string taskId, string url)
        => _jsModule.InvokeVoidAsync("invokeManagerMethod", ProviderId, "startUpload", taskId, url).AsTask();

    /// <summary>
    /// JS aborts the task's upload, if any, and forgets its file.
    /// </summary>
    internal Task RemoveTaskAsync(string taskId)
        => _jsModule.InvokeVoidAsync("invokeManagerMethod", ProviderId, "removeTask", taskId).AsTask();

    public async ValueTask DisposeAsync()
    {
        _service.UnregisterProvider(ProviderId);
        if (_jsModule is null) return;
        try
        {
            await _jsModule.InvokeVoidAsync("disposeManager", ProviderId);
            await _jsModule.DisposeAsync();
        }
        catch (JSDisconnectedException)
        {
        }
        _dotNetRef.Dispose();
    }

    /// <summary>
    /// Asks the JS module to open the picker and build upload tasks. Any interop failure yields an
    /// empty array rather than an exception.
    /// </summary>
    internal async Task<FileUploadTask[]> PickFilesAsync(bool multiple, string? accept)
    {
        try
        {
            return await _jsModule.InvokeAsync<FileUploadTask[]>(
                "invokeManagerMethod",
                ProviderId,
                "createUploadTasks",
                multiple,
                accept);
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// JS calls this once a file is hashed. It passes this provider so the follow-up upload runs on
    /// the same JS instance.
    /// </summary>
    [JSInvokable]
    public void OnHashCompleted(string taskId, string hash, string error)
    {
        _service.OnHashCompleted(this, taskId, hash, error);
    }

    [JSInvokable]
    public void OnUploadProgress(string taskId, double progress, string error)
    {
        _service.OnUploadProgress(taskId, progress, error);
    }

    [JSInvokable]
    public void OnUploadCompleted(string taskId)
    {
        _service.OnUploadCompleted(taskId);
    }
}
