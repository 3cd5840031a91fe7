namespace Norvilio.ObjectStorage;

/// <summary>
/// A stored file: what the uploader reports and what a resource holds.
/// </summary>
public class OssMediaContent
{
    public string FileName { get; set; } = null!;

    /// <summary>
    /// SHA-256 of the bytes (hex); the content's key on the storage host.
    /// </summary>
    public string? Hash { get; set; }

    public OssMediaType MediaType { get; set; }

    public long Size { get; set; }

    /// <summary>
    /// Whole seconds, rounded up; 0 for images.
    /// </summary>
    public int Duration { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public ObjectStorageType StorageType { get; set; }
}

/// <summary>
/// A finished upload, before (or without) becoming a resource.
/// </summary>
public class OssMediaFile
{
    public Guid UploadId { get; set; }

    public OssMediaContent Content { get; set; } = new();

    /// <summary>
    /// The page's object URL of the picked file, for a preview.
    /// </summary>
    public string? PreviewUrl { get; set; }
}
