/*
 * Holds one picked file's state, filled from the JS side and updated by the upload service:
 * identity and owning provider, progress and status, hash and server upload id, and media details
 * sent to the upload-init call.
 */
using System.Text.Json.Serialization;
using Norvilio.ObjectStorage.Services;

namespace Norvilio.ObjectStorage.Components;

public class FileUploadTask
{
    /// <summary>
    /// Matched against the task id in every JS callback.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString();

    public string FileName { get; set; } = null!;
    public long FileSize { get; set; }
    public string FileType { get; set; } = null!;

    public double Progress { get; set; }

    public FileUploadTaskStatus Status { get; set; }

    public string? Error { get; set; }

    public string? ObjectUrl { get; set; }

    public bool ResourceExists { get; set; }

    public OssMediaType MediaType { get; set; }

    public ObjectStorageType StorageType { get; set; }

    public string? Hash { get; set; }

    public string ProviderId { get; set; } = null!;

    /// <summary>
    /// Guid.Empty until upload-init returns; cancellation skips the server call while it is empty.
    /// </summary>
    public Guid UploadId { get; set; }

    public int Width { get; set; }
    public int Height { get; set; }
    public double VideoDuration { get; set; }
    public string? VideoCodec { get; set; }
    public int VideoBitrate { get; set; }
    public string? AudioCodec { get; set; }
    public int AudioBitrate { get; set; }
}
