/*
 * Queues picked files as upload tasks and runs at most three at a time; each task is hashed in the
 * browser, registered with the server through an upload-init call, then sent by the browser. A
 * provider component registers itself here and carries the JS calls, and its JS callbacks come
 * back into OnHashCompleted, OnUploadProgress and OnUploadCompleted. A semaphore slot is taken
 * when a waiting task starts hashing and is held until the task completes, faults or is canceled,
 * when ReleaseAndNextTask frees it and schedules the next attempt.
 */
using System.Collections.Concurrent;
using Norvilio.ObjectStorage.Services;
using Microsoft.Extensions.Localization;

namespace Norvilio.ObjectStorage.Components;

public sealed partial class FileUploadService(IStringLocalizer localizer, IOssUploadService storage)
    : IFileUploadService, IDisposable
{
    readonly IStringLocalizer _localizer = localizer;
    readonly IOssUploadService _oss = storage;
    const int MaxParallelism = 3;

    /// <summary>
    /// Registered providers by ProviderId; a queued task whose provider is missing here is skipped
    /// when dequeued.
    /// </summary>
    readonly ConcurrentDictionary<string, FileUploadProvider> _providerPool = [];
    /// <summary>
    /// Canceled tasks stay in this queue and are dropped when dequeued, because their status is no
    /// longer WaitingToRun.
    /// </summary>
    readonly ConcurrentQueue<FileUploadTask> _pendingTasks = [];
    /// <summary>
    /// Callbacks look tasks up here by Id, so a task removed from this list ignores any later JS
    /// report.
    /// </summary>
    readonly List<FileUploadTask> _tasks = [];
    readonly SemaphoreSlim _semaphore = new(MaxParallelism, MaxParallelism);
    readonly Lock _lock = new();

    public event Action<string, FileUploadTask>? TaskChanged;

    public IReadOnlyList<FileUploadTask> GetTasks(string? providerId = null)
    {
        // Without a provider id this returns a read-only view of the live list, so later changes
        // show through; with one it returns a filtered copy.
        lock (_tasks)
            return providerId is null ? _tasks.AsReadOnly() : [.._tasks.Where(t => t.ProviderId == providerId)];
    }


    public async Task<IReadOnlyList<FileUploadTask>> PickFilesAsync(
        ObjectStorageType storageType,
        bool multiple = true,
        string? accept = null,
        string? providerId = null)
    {
        // A null or unknown id falls back to the first registered provider, and none registered
        // throws.
        var provider = GetProvider(providerId);
        // The provider returns an empty array when the JS call fails, so nothing is added then.
        var tasks = await provider.PickFilesAsync(multiple, accept);
        foreach (var task in tasks)
            task.StorageType = storageType;
        _tasks.AddRange(tasks);
        return tasks;
    }

    public void StartTask(FileUploadTask task)
    {
        task.Status = FileUploadTaskStatus.WaitingToRun;
        _pendingTasks.Enqueue(task);
        // Starting is fire-and-forget, so this returns at once even when all three slots are
        // taken.
        _ = Task.Run(TryStartNextTaskAsync);
    }

    /// <summary>
    /// Cancels a task that has not finished. A running one gives back its slot, and the server
    /// drops its upload session.
    /// </summary>
    public async Task CancelTaskAsync(FileUploadTask task)
    {
        // Statuses at or after RanToComplation in the enum's order count as finished and are left
        // alone.
        if (task.Status >= FileUploadTaskStatus.RanToComplation) return;
        // Only a Running task holds a slot; a waiting one is simply skipped later at dequeue.
        var running = task.Status == FileUploadTaskStatus.Running;
        task.Status = FileUploadTaskStatus.Canceled;
        TaskChanged?.Invoke(task.ProviderId, task);
        await GetProvider(task.ProviderId).RemoveTaskAsync(task.Id);
        if (running)
            ReleaseAndNextTask(task);
        // A non-empty UploadId means upload-init returned, so there is a server session to cancel.
        if (task.UploadId != Guid.Empty)
            await _oss.CancelAsync(task.UploadId).ConfigureAwait(false);
    }

    public async Task RemoveTaskAsync(FileUploadTask task)
    {
        lock (_tasks)
            _tasks.Remove(task);
        // Unfinished tasks go through cancellation so a held slot is released; finished ones only
        // need JS to forget the file.
        if (task.Status < FileUploadTaskStatus.RanToComplation)
            await CancelTaskAsync(task);
        else
            await GetProvider(task.ProviderId).RemoveTaskAsync(task.Id);
    }

    /// <summary>
    /// Waits for a free slot, then starts hashing the next waiting task; from then on it is Running
    /// and holds the slot. Canceled tasks, and those whose provider is gone, are skipped.
    /// </summary>
    async Task TryStartNextTaskAsync()
    {
        // The slot taken here is kept by the task that starts; it is given back below only when no
        // task could be started.
        await _semaphore.WaitAsync();
        while (_pendingTasks.TryDequeue(out var task))
        {
            // Skipping keeps the slot for the next entry. E.g. queue [canceled A, waiting B]: A is
            // dropped and B starts with the same slot.
            if (task.Status != FileUploadTaskStatus.WaitingToRun
                || !_providerPool.TryGetValue(task.ProviderId, out var provider)) continue;
            task.Status = FileUploadTaskStatus.Running;
            TaskChanged?.Invoke(task.ProviderId, task);
            try
            {
                await provider.StartHashAsync(task.Id);
            }
            catch (Exception ex)
            {
                task.Error = ex.Message;
                await ProcessErrorAsync(provider, task);
            }
            return;
        }
        _semaphore.Release();
    }

    async Task ProcessErrorAsync(FileUploadProvider provider, FileUploadTask task)
    {
        // Faulted tasks leave the list, so later JS reports for them find nothing.
        task.Status = FileUploadTaskStatus.Faulted;
        lock (_tasks)
            _tasks.Remove(task);
        TaskChanged?.Invoke(task.ProviderId, task);
        ReleaseAndNextTask(task);
        await ForgetTaskAsync(provider, task);
    }

    /// <summary>
    /// Tells the provider's JS to forget the task, unless the provider is gone (its view closed while
    /// the task was under way); a call on its disposed module would end the process from these
    /// async void callbacks.
    /// </summary>
    Task ForgetTaskAsync(FileUploadProvider provider, FileUploadTask task)
        => _providerPool.ContainsKey(task.ProviderId) ? provider.RemoveTaskAsync(task.Id) : Task.CompletedTask;


    // 释放当前任务槽位并尝试恢复更多任务
    void ReleaseAndNextTask(FileUploadTask current)
    {
        // The lock keeps the status check and Release together among concurrent callers, so two
        // finishing tasks cannot both push the count past MaxParallelism; Created and WaitingToRun
        // tasks hold no slot.
        using (_lock.EnterScope())
            if (current.Status != FileUploadTaskStatus.Created
                && current.Status != FileUploadTaskStatus.WaitingToRun
                && _semaphore.CurrentCount < MaxParallelism)
            {
                _semaphore.Release();
            }

        // An attempt is scheduled even when nothing was released; it then waits on the semaphore
        // until a slot frees.
        _ = Task.Run(TryStartNextTaskAsync);
    }


    internal async void OnHashCompleted(FileUploadProvider provider, string taskId, string hash, string? error)
    {
        // A task no longer listed returns here; a canceled one still listed returns on the status
        // check below.
        var task = _tasks.FirstOrDefault(x => x.Id == taskId);
        if (task == null) return;
        if (task.Status >= FileUploadTaskStatus.Canceled) return;
        if (error != null || string.IsNullOrWhiteSpace(hash))
        {
            task.Error = error;
            await ProcessErrorAsync(provider, task);
            return;
        }

        // The current task's Hash is set only after this check, so it matches only another listed
        // task with the same file content.
        if (_tasks.Any(x => x.Hash == hash))
        {
            task.Error = _localizer["oss:error.file.hash_exists"];
            await ProcessErrorAsync(provider, task);
            return;
        }

        task.Hash = hash;

        OssApiUploadInitResult result;
        try
        {
            // Duration is rounded up to whole seconds, e.g. 12.3 becomes 13.
            result = await _oss.UploadInitAsync(new()
            {
                FileName = task.FileName,
                Hash = hash,
                Duration = (int)Math.Ceiling(task.VideoDuration),
                MediaType = task.MediaType,
                Width = task.Width,
                Height = task.Height,
                TotalSize = task.FileSize,
                StorageType = task.StorageType
            }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            task.Error = ex.Message;
            await ProcessErrorAsync(provider, task);
            return;
        }

        task.Hash = hash;
        task.UploadId = result.UploadId;

        // With no upload url the task is marked ResourceExists and completes without the file
        // being sent.
        if (result.Url is null)
        {
            task.ResourceExists = true;
            task.Status = FileUploadTaskStatus.RanToComplation;
            TaskChanged?.Invoke(task.ProviderId, task);
            await ForgetTaskAsync(provider, task);
            _tasks.Remove(task);
            ReleaseAndNextTask(task);
            return;
        }

        // The task stays Running and keeps its slot through the upload, until OnUploadProgress or
        // OnUploadCompleted ends it.
        task.Status = FileUploadTaskStatus.Running;
        TaskChanged?.Invoke(task.ProviderId, task);
        await provider.StartUploadAsync(task.Id, result.Url);
    }

    internal void OnUploadCompleted(string taskId)
    {
        var task = _tasks.FirstOrDefault(x => x.Id == taskId);
        if (task == null) return;
        if (task.Status >= FileUploadTaskStatus.Canceled) return;
        // Progress is forced to 100 because the last progress report may have been lower.
        task.Progress = 100;
        task.Status = FileUploadTaskStatus.RanToComplation;
        TaskChanged?.Invoke(task.ProviderId, task);
        _tasks.Remove(task);
        ReleaseAndNextTask(task);
    }

    internal async void OnUploadProgress(string taskId, double progress, string? error)
    {
        var task = _tasks.FirstOrDefault(x => x.Id == taskId);
        if (task == null) return;
        if (task.Status >= FileUploadTaskStatus.Canceled)
        {
            _tasks.Remove(task);
            return;
        }

        if (string.IsNullOrEmpty(error))
        {
            task.Progress = progress;
            TaskChanged?.Invoke(task.ProviderId, task);
            return;
        }

        // JS errors are matched by substring: "canceled" ends the task with no error text,
        // "timeout" and "network_error" get fixed localized messages, and anything else is passed
        // into the generic failure message.
        if (error.Contains("canceled"))
        {
            task.Progress = progress;
            task.Status = FileUploadTaskStatus.Canceled;
        }
        else if (error.Contains("timeout"))
        {
            task.Error = _localizer["oss:error.upload.timeout"];
            task.Progress = progress;
            task.Status = FileUploadTaskStatus.Faulted;
        }
        else if (error.Contains("network_error"))
        {
            task.Error = _localizer["oss:error.upload.network"];
            task.Progress = progress;
            task.Status = FileUploadTaskStatus.Faulted;
        }
        else
        {
            task.Error = _localizer["oss:error.upload.failed--error", error];
            task.Progress = progress;
            task.Status = FileUploadTaskStatus.Faulted;
        }

        // The server session is canceled in finally whatever happens above, and its failure is
        // swallowed because a throw would escape this async void method.
        try
        {
            _tasks.Remove(task);
            TaskChanged?.Invoke(task.ProviderId, task);
            ReleaseAndNextTask(task);
        }
        finally
        {
            try
            {
                await _oss.CancelAsync(task.UploadId).ConfigureAwait(false);
            }
            catch
            {
            }
        }
    }

    internal void RegisterProvider(FileUploadProvider provider)
    {
        // Each ProviderId may register only once; the provider calls this after creating its JS
        // manager.
        var added = _providerPool.TryAdd(provider.ProviderId, provider);
        if (!added)
            throw new InvalidOperationException($"ProviderId {provider.ProviderId} 已存在，无法重复注册");
    }

    internal void UnregisterProvider(string providerId)
    {
        // The provider's tasks leave the list only if it was registered, so their later callbacks
        // are ignored.
        if (_providerPool.TryRemove(providerId, out _))
            lock (_tasks)
                _tasks.RemoveAll(t => t.ProviderId == providerId);
    }

    FileUploadProvider GetProvider(string? providerId = null)
    {
        if (providerId != null && _providerPool.TryGetValue(providerId, out var provider))
            return provider;
        return _providerPool.Values.FirstOrDefault()
               ?? throw new InvalidOperationException("未找到已注册的FileUploadProvider，请确保已挂载该组件");
    }

    public void Dispose()
    {
        _semaphore.Dispose();
    }
}
