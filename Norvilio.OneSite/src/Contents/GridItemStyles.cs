/*
 * Byte-backed grid item looks: Flat, which is zero, or Card.
 */
namespace Norvilio.OneSite.Contents;

public enum GridItemStyles : byte
{
    Flat,
    Card,
}
