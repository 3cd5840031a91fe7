/*
 * Byte-backed error codes: existing file hash, total-size limit, category-count limit.
 */
namespace Norvilio.ObjectStorage;

public enum OssErrorCode : byte
{
    FileHashAreadyExists = 0,
    ResourceTotalSizeLimit = 1,
    ResourceCategoryCountLimit = 2
}
