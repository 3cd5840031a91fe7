/*
 * Byte-backed storage kinds: temporary (0), personal resource (1), public resource (2).
 */
namespace Norvilio.ObjectStorage
{
    public enum ObjectStorageType : byte
    {
        Temporary = 0,
        PersonalResource = 1,
        PublicResource = 2,
    }
}
