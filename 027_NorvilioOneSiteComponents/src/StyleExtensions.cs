namespace Norvilio.OneSite.Components;

internal static class StyleExtensions
{

    public static string ToStyle(this OneSiteAspectRatio aspect_ratio)
    {
        return "aspect-ratio:" + aspect_ratio.ToStyleValue() + ";";
    }

    public static string ToStyleValue(this OneSiteAspectRatio aspect_ratio)
    {
        return aspect_ratio switch
        {
            OneSiteAspectRatio._1by1 => "1 / 1",
            OneSiteAspectRatio._2by3 => "2 / 3",
            OneSiteAspectRatio._3by4 => "3 / 4",
            OneSiteAspectRatio._9by16 => "9 / 16",
            OneSiteAspectRatio._9by21 => "9 / 21",
            OneSiteAspectRatio._3by2 => "3 / 2",
            OneSiteAspectRatio._4by3 => "4 / 3",
            OneSiteAspectRatio._16by9 => "16 / 9",
            OneSiteAspectRatio._21by9 => "21 / 9",
            _ => "auto"
        };
    }
}
