/*
 * Byte-backed post content kinds, where zero marks an unknown kind.
 */
namespace Norvilio.SocialSdk.Official;

public enum SocialPostContentType : byte
{
    Unknown = 0,
    Text,
    Image,
    Video,
    Carousl,
}
