/*
 * Six byte-backed column width fractions, with Full as the zero default.
 */
namespace Norvilio.OneSite;

public enum GridColumnWidth : byte
{
    Full,
    OneHalf,
    OneThird,
    OneFourth,
    TwoThirds,
    ThreeFourths,
}
