/*
 * Declares the states an upload task moves through and the contract for a service that lets the
 * user pick files, starts, cancels and removes upload tasks, and reports task changes through an
 * event.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using Norvilio.Components;
using Norvilio.Identity;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.ObjectStorage.Components;

/// <summary>
/// Backed by a byte, so values run from Created at 0 to Faulted at 5 in declaration order.
/// </summary>
public enum FileUploadTaskStatus : byte
{
    Created,
    WaitingToRun,
    Running,
    RanToComplation,
    Canceled,
    Faulted,
}

public interface IFileUploadService
{
    IReadOnlyList<FileUploadTask> GetTasks( string? providerId = null );
    event Action<string, FileUploadTask>? TaskChanged;
    Task<IReadOnlyList<FileUploadTask>> PickFilesAsync( ObjectStorageType storageType, bool multiple = true, string? accept = null, string? providerId = null );
    void StartTask( FileUploadTask task );
    Task RemoveTaskAsync( FileUploadTask task );
    Task CancelTaskAsync( FileUploadTask task );
}
