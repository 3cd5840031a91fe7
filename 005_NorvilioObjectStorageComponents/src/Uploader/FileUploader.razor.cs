using Norvilio.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.JSInterop;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.ObjectStorage.Components.Uploader;

public partial class FileUploader : IDisposable
{
    [Inject]
    private ObjectStorageState Oss { get; set; } = null!;
    [Inject]
    private AuthState Auth { get; set; } = null!;
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IActionDispatcher Dispatcher { get; set; } = null!;
    [Parameter]
    public EventCallback<OssMediaFile> FileUploaded { get; set; }

    [Parameter]
    public EventCallback<List<OssMediaFile>> FilesChanged { get; set; }

    [Parameter]
    public EventCallback<List<FileUploadTask>> TasksChanged { get; set; }

    [Parameter]
    public List<OssMediaFile> Files { get; set; } = [];
    [Parameter]
    public int MaxCount { get; set; } = 2;

    [Parameter]
    public ObjectStorageType StorageType { get; set; }

    [Parameter]
    public string? Accept { get; set; }

    [Parameter]
    public bool KeepObjectUrl { get; set; }

    [Parameter]
    public bool Border { get; set; }

    [Parameter]
    public bool DisableImport { get; set; }

    [Parameter]
    public bool DisableRemove { get; set; }

    [Parameter]
    public bool HideHeader { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public string? ContainerClass { get; set; }

    [Parameter]
    public string? ImageClass { get; set; }

    [Parameter]
    public bool Dense { get; set; }

    List<string> Messages = [];
    List<FileUploadTask> Tasks = [];

    string EmptyContainerClass = "";
    string? BorderStyle;

    [Inject]
    private IFileUploadService Uploader { get; set; } = null!;
    protected override void OnInitialized()
    {
        // Applies only when the parent passes null. An empty string is kept.
        Accept ??= ".jpg,.jpeg,.png,.svg,.mp4";

        // A single slot is sized by height only. Several slots also get a fixed width.
        if (MaxCount == 1)
        {
            ImageClass ??= Dense ? "h-40" : "h-60";
        }
        else
            ImageClass ??= Dense ? "w-30 h-40" : "w-45 h-60";

        EmptyContainerClass = Dense ? "h-40" : "h-60";

        if (Border)
        {
            BorderStyle = "border:1px dashed var(--color-accent)";
        }

        // Subscribes to a shared injected service. Dispose must detach this handler, or the
        // service keeps calling into a disposed component.
        Uploader.TaskChanged += OnTaskChanged;
    }

    /// <summary>
    /// This handler may be raised outside the renderer's context, so the re-render below goes
    /// through InvokeAsync.
    /// </summary>
    private void OnTaskChanged(string provider, FileUploadTask task)
    {
        if (task.Status == FileUploadTaskStatus.RanToComplation)
        {
            // Duration is rounded up to whole seconds, so 12.2 becomes 13.
            var m = new OssMediaFile()
            {
                UploadId = task.UploadId,
                Content=new()
                {
                    FileName=task.FileName,
                    Duration = (int)Math.Ceiling(task.VideoDuration),
                    Hash = task.Hash,
                    MediaType = task.MediaType,
                    Size = task.FileSize,
                    Width = task.Width,
                    Height = task.Height,
                    StorageType = StorageType
                },
                PreviewUrl = task.ObjectUrl
            };
            // This adds to the same list instance the parent passed in, so the parent sees the new
            // file without getting a new reference.
            Files.Add(m);
            FileUploaded.InvokeAsync(m);
        }
        else if (task.Status == FileUploadTaskStatus.Faulted)
        {
            var op = Localizer["action.upload"];
            var error = Localizer["error.failed--op--error", op, task.Error ?? string.Empty];
            Dispatcher.NotifyError(op, error);
        }
        // Runs for every task change, not only completion or failure, so each change re-renders.
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        Uploader.TaskChanged -= OnTaskChanged;
    }
}
