/*
 * Contract for listing, creating, renaming, moving and deleting resources and categories. Creating
 * resources returns each new resource id paired with an upload id. A move takes a nullable
 * category id. Deletion accepts either one id or a list.
 */
namespace Norvilio.ObjectStorage.Services;

public interface IOssResourceService
{
    Task<OssApiResourceResult> GetResourcesAsync(CancellationToken cancellationToken);

    Task<OssApiResourceCreationResult> CreateResourceAsync(OssApiResourceCreationRequest request, CancellationToken cancellationToken);

    Task<OssApiId> CreateCategoryAsync(OssApiResourceCategoryCreationRequest request);

    Task RenameResourceAsync(long resourceId, string name);

    Task RenameCategoryAsync(long categoryId, string name);

    Task MoveAsync(List<long> resourceIds, long? categoryId);

    Task DeleteCategoryAsync(long id);

    Task DeleteResourceAsync(long id);

    Task DeleteResourceAsync(List<long> ids);
}
