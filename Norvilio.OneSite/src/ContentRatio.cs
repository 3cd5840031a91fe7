/*
 * Three content proportions as byte values: 1:1, 1:2 and 2:1.
 */
namespace Norvilio.OneSite;

public enum ContentRatio : byte
{
    Ratio_1_1,
    Ratio_1_2,
    Ratio_2_1,
}
