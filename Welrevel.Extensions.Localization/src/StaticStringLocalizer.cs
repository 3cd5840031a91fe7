/*
 * Holds one shared IStringLocalizer, set through UseStaticStringLocalizer. Localizer returns null
 * until that call.
 */
using Microsoft.Extensions.Localization;

namespace Welrevel.Extensions.Localization;

public static class StaticStringLocalizer
{
    private static IStringLocalizer? _localizer;
    internal static void Initilizate(IStringLocalizer localizer)=>_localizer = localizer;

    public static IStringLocalizer? Localizer=>_localizer;
}
