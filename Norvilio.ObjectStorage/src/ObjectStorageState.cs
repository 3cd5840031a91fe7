using Norvilio.Identity;
using Norvilio.ObjectStorage.Services;
using SourceGeneration.ChangeTracking;

namespace Norvilio.ObjectStorage;

/// <summary>
/// The resource library: the personal and public resources and their categories, as the object
/// storage server keeps them. Every change goes to the server first, then into the state, which
/// then accepts it so the screens that watch it follow.
/// </summary>
[ChangeTracking]
public partial class ObjectStorageState
{
    readonly IOssResourceService service;

    /// <summary>
    /// The library is the signed-in user's: signing out forgets it.
    /// </summary>
    public ObjectStorageState(IOssResourceService service, AuthState auth)
    {
        this.service = service;
        auth.OnSignedOut += () =>
        {
            LoadState = LoadState.Initial;
            Resources = [];
            Categories = [];
            AcceptChanges();
        };
    }

    /// <summary>
    /// The user's folder on the CDN, as the server tells it.
    /// </summary>
    Guid _tenantId;

    public partial LoadState LoadState { get; set; }

    public partial ChangeTrackingList<OssResource> Resources { get; set; } = [];

    public partial ChangeTrackingList<OssResourceCategory> Categories { get; set; } = [];

    /// <summary>
    /// Both kinds come in one load.
    /// </summary>
    public LoadState GetLoadState(OssResourceStorageType storageType) => LoadState;

    public List<OssResource> GetResources(OssResourceStorageType storageType)
        => [.. Resources.Where(x => x.StorageType == storageType)];

    public List<OssResourceCategory> GetResourceCategories(OssResourceStorageType storageType)
        => [.. Categories.Where(x => x.StorageType == storageType)];

    /// <summary>
    /// Reads the library from the server; the first load shows as Loading, later ones refresh it
    /// in place.
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        if (LoadState == LoadState.Loading)
            return;
        if (LoadState == LoadState.Initial)
        {
            LoadState = LoadState.Loading;
            AcceptChanges();
        }
        try
        {
            var result = await service.GetResourcesAsync(cancellationToken);
            Categories = [.. result.Categories.Select(x => new OssResourceCategory
            {
                Id = x.Id, StorageType = x.StorageType, Name = x.Name, CreatedAt = x.CreatedAt
            })];
            _tenantId = result.TenantId;
            Resources = [.. result.Resources.Select(ToResource)];
            LoadState = LoadState.Loaded;
        }
        catch
        {
            if (LoadState == LoadState.Loading)
                LoadState = LoadState.Initial;
            throw;
        }
        finally
        {
            AcceptChanges();
        }
    }

    OssResource ToResource(OssApiResource x) => new()
    {
        Id = x.Id,
        StorageType = x.StorageType,
        CategoryId = x.CategoryId,
        CreatedAt = x.CreatedAt,
        TenantId = _tenantId,
        State = this,
        Content = new()
        {
            FileName = x.FileName,
            Hash = x.Hash,
            MediaType = x.MediaType,
            Size = x.Size,
            Duration = x.Duration,
            Width = x.Width,
            Height = x.Height,
            StorageType = x.StorageType == OssResourceStorageType.Public ? ObjectStorageType.PublicResource : ObjectStorageType.PersonalResource
        }
    };

    /// <summary>
    /// Makes resources of finished uploads, in the category (null or 0: 未分类).
    /// </summary>
    public async Task<List<OssResource>> CreateResourceAsync(OssResourceStorageType storageType, long? categoryId, List<OssMediaFile> files, CancellationToken cancellationToken = default)
    {
        var result = await service.CreateResourceAsync(new()
        {
            StorageType = storageType,
            CategoryId = categoryId is 0 ? null : categoryId,
            UploadIds = [.. files.Select(x => x.UploadId)]
        }, cancellationToken);
        var created = result.Items.Select(item =>
        {
            var file = files.First(x => x.UploadId == item.UploadId);
            return new OssResource
            {
                Id = item.Id,
                StorageType = storageType,
                CategoryId = categoryId is 0 ? null : categoryId,
                CreatedAt = result.CreatedAt,
                TenantId = _tenantId,
                State = this,
                Content = file.Content
            };
        }).ToList();
        foreach (var resource in created)
            Resources.Add(resource);
        AcceptChanges();
        return created;
    }

    public Task RenameResourceAsync(OssResource resource, string name)
        => ChangeAsync(service.RenameResourceAsync(resource.Id, name), () => resource.Content.FileName = name);

    public Task DeleteResourcesAsync(List<OssResource> resources)
        => ChangeAsync(resources.Count == 1 ? service.DeleteResourceAsync(resources[0].Id) : service.DeleteResourceAsync([.. resources.Select(x => x.Id)]),
            () => resources.ForEach(x => Resources.Remove(x)));

    /// <summary>
    /// Moves resources into a category (null or 0: 未分类).
    /// </summary>
    public Task MoveAsync(List<OssResource> resources, long? categoryId)
        => ChangeAsync(service.MoveAsync([.. resources.Select(x => x.Id)], categoryId),
            () => resources.ForEach(x => x.CategoryId = categoryId is 0 ? null : categoryId));

    public async Task<OssResourceCategory> CreateCategoryAsync(OssResourceStorageType storageType, string name)
    {
        var id = await service.CreateCategoryAsync(new() { Name = name, StorageType = storageType });
        var category = new OssResourceCategory { Id = id.Id, StorageType = storageType, Name = name, CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        Categories.Add(category);
        AcceptChanges();
        return category;
    }

    public Task RenameCategoryAsync(OssResourceCategory category, string name)
        => ChangeAsync(service.RenameCategoryAsync(category.Id, name), () => category.Name = name);

    /// <summary>
    /// Its resources become uncategorised, as on the server.
    /// </summary>
    public Task DeleteCategoryAsync(OssResourceCategory category)
        => ChangeAsync(service.DeleteCategoryAsync(category.Id), () =>
        {
            Categories.Remove(category);
            foreach (var resource in Resources.Where(x => x.CategoryId == category.Id))
                resource.CategoryId = null;
        });

    async Task ChangeAsync(Task request, Action apply)
    {
        await request;
        apply();
        AcceptChanges();
    }
}
