/*
 * Code-behind for one upload entry: it shows a FileUploadTask supplied by the parent, along with
 * display flags. Removal only hands the same task back through TaskRemoved, so the parent decides
 * what removing it means.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size32;
using Microsoft.JSInterop;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.ObjectStorage.Components.Uploader;

public partial class FileUploadItem
{
    [Inject]
    private IActionDispatcher Dispatcher { get; set; } = null!;
    [Parameter]
    public FileUploadTask Task { get; set; } = null!;

    [Parameter]
    public EventCallback<FileUploadTask> TaskRemoved { get; set; }

    [Parameter]
    public bool DisableRemove { get; set; }

    [Parameter]
    public bool Dense { get; set; }


    [Parameter]
    public string? ImageClass { get; set; }
    /// <summary>
    /// No state changes here; the parent's TaskRemoved handler does the actual removal.
    /// </summary>
    Task Remove()
    {
        return TaskRemoved.InvokeAsync(Task);
    }

    [Inject]
    private IJSRuntime Js { get; set; } = null!;
}
