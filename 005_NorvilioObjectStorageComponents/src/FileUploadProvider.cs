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
