/*
 * Manages a capped list of upload entries and the media files they yield. Entries come either from
 * files picked and uploaded through IFileUploadService, or from library resources chosen in a
 * dialog, which enter already finished. Imported files join Files at once, while uploaded ones
 * join only when the service raises TaskChanged with this instance's ProviderId and a completed
 * status. After changes, the parent receives the Tasks and Files lists themselves through
 * TasksChanged and FilesChanged. The TaskChanged subscription made in OnInitialized is released in
 * Dispose.
 */
using Norvilio.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.JSInterop;
using SourceGeneration.ActionDispatcher;
using static Norvilio.ObjectStorage.Components.Resources.ResourceSelectDialog;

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
    /// <summary>
    /// Holds both in-flight and finished entries; its Count is what every slot check compares with
    /// MaxCount.
    /// </summary>
    List<FileUploadTask> Tasks = [];

    string EmptyContainerClass = "";
    string? BorderStyle;

    [Inject]
    private IFileUploadService Uploader { get; set; } = null!;

    /// <summary>
    /// Ties this uploader's picks to its own provider, and its task reports to itself.
    /// </summary>
    readonly string ProviderId = Guid.NewGuid().ToString();

    /// <summary>
    /// Picks files (no more than the free slots) and starts their uploads.
    /// </summary>
    async Task CreateTask()
    {
        // Multi-select is offered only when MaxCount exceeds one, and the provider id tags the
        // returned tasks for matching in OnTaskChanged.
        var tasks = await Uploader.PickFilesAsync(StorageType, MaxCount > 1, Accept, ProviderId);
        foreach (var task in tasks)
        {
            // Picks beyond the free slots are handed back instead of started: with MaxCount 2, one
            // existing task and three picks, the first is added and the other two are removed.
            if (Tasks.Count >= MaxCount)
            {
                await Uploader.RemoveTaskAsync(task);
                continue;
            }
            Tasks.Add(task);
            Uploader.StartTask(task);
        }
        // Files is untouched here; each file is added in OnTaskChanged once its upload completes.
        await TasksChanged.InvokeAsync(Tasks);
    }

    /// <summary>
    /// Adds resources of the library as files that are already uploaded.
    /// </summary>
    async Task Import()
    {
        // Multiple selection is allowed only while two or more slots are free, e.g. MaxCount 3
        // with one task leaves 2; public storage maps to public resources, anything else to
        // personal.
        var resources = await DialogService.SelectMediaAsync(Localizer["action.import"], new SelectParameters
        {
            ResourceType = StorageType == ObjectStorageType.PublicResource ? OssResourceStorageType.Public : OssResourceStorageType.Personal,
            Multiple = MaxCount - Tasks.Count > 1,
            Accept = Accept
        });
        foreach (var resource in resources.Take(MaxCount - Tasks.Count))
        {
            // Videos preview from the resource URL, other media from the thumbnail URL.
            var url = resource.Content.MediaType == OssMediaType.Video ? resource.GetResourceUrl() : resource.GetThumbnailUrl();
            // Created already completed, with the same hash as the file, so RemoveTask can later
            // find and drop this file too.
            Tasks.Add(new FileUploadTask
            {
                ProviderId = ProviderId,
                FileName = resource.Content.FileName,
                FileSize = resource.Content.Size,
                MediaType = resource.Content.MediaType,
                Hash = resource.Content.Hash,
                ObjectUrl = url,
                Status = FileUploadTaskStatus.RanToComplation,
                Progress = 100
            });
            var file = new OssMediaFile { Content = resource.Content, PreviewUrl = url };
            Files.Add(file);
            await FileUploaded.InvokeAsync(file);
        }
        await FilesChanged.InvokeAsync(Files);
        await TasksChanged.InvokeAsync(Tasks);
    }

    /// <summary>
    /// Drops the task (cancelling its upload) and the file it gave, if any.
    /// </summary>
    async Task RemoveTask(FileUploadTask task)
    {
        Tasks.Remove(task);
        // The file is matched by content hash; a task with no hash, or whose upload never
        // completed, removes no file and raises no FilesChanged.
        if (task.Hash != null && Files.FirstOrDefault(x => x.Content.Hash == task.Hash) is { } file)
        {
            Files.Remove(file);
            await FilesChanged.InvokeAsync(Files);
        }
        await TasksChanged.InvokeAsync(Tasks);
        await Uploader.RemoveTaskAsync(task);
    }

    protected override void OnInitialized()
    {
        Accept ??= ".jpg,.jpeg,.png,.svg,.mp4";

        // These defaults apply only when the parent left the parameter null; a single-slot
        // uploader gets a height-only image class.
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

        // Paired with the unsubscribe in Dispose, so the service stops calling into a disposed
        // component.
        Uploader.TaskChanged += OnTaskChanged;
    }

    private void OnTaskChanged(string provider, FileUploadTask task)
    {
        // Events for every uploader sharing the service arrive here; only tasks tagged with this
        // instance's ProviderId are handled.
        if (provider != ProviderId)
            return;
        if (task.Status == FileUploadTaskStatus.RanToComplation)
        {
            // Video duration is rounded up to whole seconds, e.g. 12.3 becomes 13.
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
            // The event may arrive outside the component's dispatcher, so Files is changed and
            // FileUploaded raised through InvokeAsync.
            InvokeAsync(() =>
            {
                Files.Add(m);
                return FileUploaded.InvokeAsync(m);
            });
        }
        else if (task.Status == FileUploadTaskStatus.Faulted)
        {
            var op = Localizer["action.upload"];
            var error = Localizer["error.failed--op--error", op, task.Error ?? string.Empty];
            Dispatcher.NotifyError(op, error);
        }
        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        Uploader.TaskChanged -= OnTaskChanged;
    }
}
