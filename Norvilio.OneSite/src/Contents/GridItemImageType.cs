/*
 * Byte-backed image kinds for grid items, with Default equal to zero.
 */
namespace Norvilio.OneSite.Contents;

public enum GridItemImageType : byte
{
    Default,
    Icon,
}
