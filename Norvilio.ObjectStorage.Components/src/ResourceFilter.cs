/*
 * Filters resources by category and media type and sorts them oldest first by CreatedAt.
 */
namespace Norvilio.ObjectStorage.Components;

public class ResourceFilter
{
    public long? CategoryId { get; set; }

    public OssMediaType? MediaType { get; set; }

    public IReadOnlyList<OssResource> Apply(IEnumerable<OssResource> resources)
    {
        // CategoryId 0 selects resources with no category; null leaves categories unfiltered.
        if (CategoryId is not null)
            resources = CategoryId != 0
                ? resources.Where(x => x.CategoryId == CategoryId)
                : resources.Where(x => x.CategoryId is null);
        if (MediaType is not null)
            resources = resources.Where(x => x.Content.MediaType == MediaType.Value);
        return [..resources.OrderBy(x => x.CreatedAt)];
    }
}
