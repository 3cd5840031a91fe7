/*
 * Four content layout directions stored as a byte, with Vertical equal to zero.
 */
namespace Norvilio.OneSite;

public enum ContentOrientation : byte
{
    Vertical,
    VerticalReverse,
    Horizontal,
    HorizontalReverse,
}
