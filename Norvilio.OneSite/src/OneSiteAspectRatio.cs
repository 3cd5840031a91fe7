/*
 * Byte-backed aspect ratios: Auto is zero, then square and landscape ratios, then portrait ones.
 */
namespace Norvilio.OneSite;

public enum OneSiteAspectRatio : byte
{
    Auto,

    Ratio_1_1,
    Ratio_4_3,
    Ratio_3_2,
    Ratio_16_9,
    Ratio_21_9,

    Ratio_2_3,
    Ratio_3_4,
    Ratio_9_16,
    Ratio_9_21,
}
