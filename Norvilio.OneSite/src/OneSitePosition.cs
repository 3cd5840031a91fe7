/*
 * Four byte-backed placements, Top, Left, Right and Bottom, with Top as zero.
 */
namespace Norvilio.OneSite;

public enum OneSitePosition : byte
{
    Top,
    Left,
    Right,
    Bottom,
}
