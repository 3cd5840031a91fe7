/*
 * Byte-backed scope for categories, used in requests and results: personal (0) or public (1).
 */
namespace Norvilio.ObjectStorage;

public enum OssResourceStorageType : byte
{
    Personal = 0,
    Public = 1
}
