/*
 * Converts an OneSiteAspectRatio into CSS aspect-ratio text. ToStyle wraps the value into a
 * complete declaration for inline style attributes.
 */
namespace Norvilio.OneSite.Components;

internal static class StyleExtensions
{

    public static string ToStyle(this OneSiteAspectRatio aspect_ratio)
    {
        return "aspect-ratio:" + aspect_ratio.ToStyleValue() + ";";
    }

    /// <summary>
    /// Each listed ratio maps to "W / H", and any unlisted value gives "auto". For example,
    /// Ratio_16_9 produces "aspect-ratio:16 / 9;" through ToStyle.
    /// </summary>
    public static string ToStyleValue(this OneSiteAspectRatio aspect_ratio)
    {
        return aspect_ratio switch
        {
            OneSiteAspectRatio.Ratio_1_1 => "1 / 1",
            OneSiteAspectRatio.Ratio_2_3 => "2 / 3",
            OneSiteAspectRatio.Ratio_3_4 => "3 / 4",
            OneSiteAspectRatio.Ratio_9_16 => "9 / 16",
            OneSiteAspectRatio.Ratio_9_21 => "9 / 21",
            OneSiteAspectRatio.Ratio_3_2 => "3 / 2",
            OneSiteAspectRatio.Ratio_4_3 => "4 / 3",
            OneSiteAspectRatio.Ratio_16_9 => "16 / 9",
            OneSiteAspectRatio.Ratio_21_9 => "21 / 9",
            _ => "auto"
        };
    }
}
