using SourceGeneration.ChangeTracking;

namespace Norvilio.ObjectStorage;

/// <summary>
/// A file of the resource library, personal or public, in a category or none (未分类).
/// </summary>
[ChangeTracking]
public partial class OssResource
{
    public long Id { get; set; }

    public OssResourceStorageType StorageType { get; set; }

    public partial long? CategoryId { get; set; }

    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long CreatedAt { get; set; }

    public OssMediaContent Content { get; set; } = new();

    /// <summary>
    /// The tenant whose CDN folder holds the file.
    /// </summary>
    public Guid TenantId { get; set; }

    public ObjectStorageState State { get; internal set; } = null!;

    public string GetThumbnailUrl() => StorageType == OssResourceStorageType.Public
        ? ThumbnaiUrlHelper.GetPublicThumbnailUrl(Id)
        : ThumbnaiUrlHelper.GetThumbnailUrl(TenantId, Id);

    public string GetResourceUrl() => StorageType == OssResourceStorageType.Public
        ? ThumbnaiUrlHelper.GetPublicResourceUrl(Content.Hash!)
        : ThumbnaiUrlHelper.GetResourceUrl(TenantId, Content.Hash!);

    public Task RenameAsync(string name) => State.RenameResourceAsync(this, name);

    public Task DeleteAsync() => State.DeleteResourcesAsync([this]);
}

public class OssResourceCategory
{
    public long Id { get; set; }

    public OssResourceStorageType StorageType { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Unix seconds.
    /// </summary>
    public long CreatedAt { get; set; }
}
