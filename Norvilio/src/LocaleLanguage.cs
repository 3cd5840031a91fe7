/*
 * Holds fixed sets of cached cultures and maps arbitrary language tags onto the CommonLanguages
 * set. FilterToCommonLanguages parses each tag and walks its parent chain. At each step it accepts
 * either an exact entry from CommonLanguagesDict or the first CommonLanguages entry whose parent
 * is that culture. It collects the matched names, then rebuilds the result from CommonLanguages
 * itself. TopLanguages and EnglishAndChiness are not consulted by the filter.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Norvilio;

public static class LocaleLanguage
{
    /// <summary>
    /// Region-specific tags only; GetCultureInfo returns cached read-only cultures, and a tag it
    /// could not resolve would make type initialization fail.
    /// </summary>
    public static readonly ReadOnlySet<CultureInfo> TopLanguages = ReadOnlyCollection.CreateSet(
        [
            CultureInfo.GetCultureInfo("en-US"), CultureInfo.GetCultureInfo("en-GB"),
            CultureInfo.GetCultureInfo("zh-Hans"), CultureInfo.GetCultureInfo("zh-Hant"),
            CultureInfo.GetCultureInfo("es-ES"), CultureInfo.GetCultureInfo("es-MX"),
            CultureInfo.GetCultureInfo("pt-BR"), CultureInfo.GetCultureInfo("pt-PT"),
            CultureInfo.GetCultureInfo("fr-FR"), CultureInfo.GetCultureInfo("de-DE"),
            CultureInfo.GetCultureInfo("ru-RU"), CultureInfo.GetCultureInfo("ja-JP"),
            CultureInfo.GetCultureInfo("ko-KR"), CultureInfo.GetCultureInfo("id-ID"),
            CultureInfo.GetCultureInfo("vi-VN"), CultureInfo.GetCultureInfo("th-TH"),
            CultureInfo.GetCultureInfo("ms-MY"), CultureInfo.GetCultureInfo("ar-SA"),
            CultureInfo.GetCultureInfo("tr-TR"), CultureInfo.GetCultureInfo("it-IT"),
            CultureInfo.GetCultureInfo("nl-NL"), CultureInfo.GetCultureInfo("pl-PL"),
            CultureInfo.GetCultureInfo("sv-SE"), CultureInfo.GetCultureInfo("da-DK"),
            CultureInfo.GetCultureInfo("fi-FI"), CultureInfo.GetCultureInfo("cs-CZ"),
            CultureInfo.GetCultureInfo("hu-HU"), CultureInfo.GetCultureInfo("ro-RO"),
            CultureInfo.GetCultureInfo("sk-SK"), CultureInfo.GetCultureInfo("el-GR"),
            CultureInfo.GetCultureInfo("bg-BG"), CultureInfo.GetCultureInfo("uk-UA"),
            CultureInfo.GetCultureInfo("hr-HR"),
        ]);

    /// <summary>
    /// Uses zh-CN rather than zh-Hans, so it shares no Chinese entry with CommonLanguages.
    /// </summary>
    public static readonly ReadOnlySet<CultureInfo> EnglishAndChiness =
        ReadOnlyCollection.CreateSet([CultureInfo.GetCultureInfo("en-US"), CultureInfo.GetCultureInfo("zh-CN")]);


    /// <summary>
    /// Mixes neutral tags (es, fr, de) with specific ones (en-US, pt-BR). The filter matches a
    /// tag's ancestors against these by name and reaches specific entries through their parent, so
    /// listing order decides which child a neutral code resolves to.
    /// </summary>
    public static readonly ReadOnlySet<CultureInfo> CommonLanguages = ReadOnlyCollection.CreateSet(
        [
            CultureInfo.GetCultureInfo("en-US"), CultureInfo.GetCultureInfo("en-GB"), CultureInfo.GetCultureInfo("en-AU"),
            CultureInfo.GetCultureInfo("zh-Hans"), CultureInfo.GetCultureInfo("zh-Hant"),
            CultureInfo.GetCultureInfo("es"), CultureInfo.GetCultureInfo("es-MX"),
            CultureInfo.GetCultureInfo("ar"), CultureInfo.GetCultureInfo("ar-EG"), CultureInfo.GetCultureInfo("ar-SA"),
            CultureInfo.GetCultureInfo("fr"), CultureInfo.GetCultureInfo("fr-CA"),
            CultureInfo.GetCultureInfo("ru"), CultureInfo.GetCultureInfo("pt"), CultureInfo.GetCultureInfo("pt-BR"),
            CultureInfo.GetCultureInfo("ja"), CultureInfo.GetCultureInfo("de"), CultureInfo.GetCultureInfo("de-AT"),
            CultureInfo.GetCultureInfo("de-CH"), CultureInfo.GetCultureInfo("ko"), CultureInfo.GetCultureInfo("hi"),
            CultureInfo.GetCultureInfo("it"), CultureInfo.GetCultureInfo("tr"), CultureInfo.GetCultureInfo("nl"),
            CultureInfo.GetCultureInfo("nl-BE"), CultureInfo.GetCultureInfo("pl"), CultureInfo.GetCultureInfo("uk"),
            CultureInfo.GetCultureInfo("vi"), CultureInfo.GetCultureInfo("th"), CultureInfo.GetCultureInfo("id"),
            CultureInfo.GetCultureInfo("ms"), CultureInfo.GetCultureInfo("fa"), CultureInfo.GetCultureInfo("ur"),
            CultureInfo.GetCultureInfo("bn"), CultureInfo.GetCultureInfo("el"), CultureInfo.GetCultureInfo("cs"),
            CultureInfo.GetCultureInfo("sv"), CultureInfo.GetCultureInfo("hu"), CultureInfo.GetCultureInfo("ro"),
            CultureInfo.GetCultureInfo("da"), CultureInfo.GetCultureInfo("fi"), CultureInfo.GetCultureInfo("sk"),
            CultureInfo.GetCultureInfo("no"), CultureInfo.GetCultureInfo("hr"), CultureInfo.GetCultureInfo("bg"),
            CultureInfo.GetCultureInfo("lt"), CultureInfo.GetCultureInfo("lv"), CultureInfo.GetCultureInfo("et"),
            CultureInfo.GetCultureInfo("sl"), CultureInfo.GetCultureInfo("sr"), CultureInfo.GetCultureInfo("mk"),
            CultureInfo.GetCultureInfo("sq"), CultureInfo.GetCultureInfo("he"), CultureInfo.GetCultureInfo("az"),
            CultureInfo.GetCultureInfo("kk"), CultureInfo.GetCultureInfo("uz"), CultureInfo.GetCultureInfo("mn"),
            CultureInfo.GetCultureInfo("ne"), CultureInfo.GetCultureInfo("si"), CultureInfo.GetCultureInfo("km"),
            CultureInfo.GetCultureInfo("lo"), CultureInfo.GetCultureInfo("my"), CultureInfo.GetCultureInfo("ka"),
            CultureInfo.GetCultureInfo("hy"), CultureInfo.GetCultureInfo("tl"), CultureInfo.GetCultureInfo("sw"),
            CultureInfo.GetCultureInfo("ht")
        ]);

    /// <summary>
    /// Name index over CommonLanguages for the exact-match step; keys compare case-insensitively,
    /// and building it throws if two entries share a name.
    /// </summary>
    public static readonly ReadOnlyDictionary<string, CultureInfo> CommonLanguagesDict = new(
        CommonLanguages.ToDictionary(c => c.Name, c => c, StringComparer.OrdinalIgnoreCase)
    );

    /// <summary>
    /// Null passes through as null, which the attribute tells nullable analysis; any other string
    /// goes to GetCultureInfo, which throws CultureNotFoundException for a name it cannot resolve.
    /// </summary>
    [return: NotNullIfNotNull(nameof(lang))]
    public static CultureInfo? GetCulture(string? lang) => lang is null ? null : CultureInfo.GetCultureInfo(lang);

    /// <summary>
    /// Return supported source locales from the given language codes, falling back to
    /// parent cultures (e.g. de-DE to de) until a supported Norvilio locale is found; a
    /// language with no locale of its own takes its first one (e.g. en to en-US).
    /// Codes with no common-language ancestor are ignored.
    /// </summary>
    /// <param name="languageCodes">BCP 47 language tags, e.g. "zh", "en-AU", "zh-Hant"</param>
    /// <param name="fallbackToEnglish">When true and nothing matched, add English (en-US)</param>
    public static HashSet<CultureInfo> FilterToCommonLanguages(IEnumerable<string> languageCodes,
        bool fallbackToEnglish = false)
    {
        // Collects names so that different codes reaching the same entry count once, e.g. "de-DE"
        // and "de-LU" both end at "de".
        var matchedLocaleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var code in languageCodes)
        {
            // Blank entries are skipped rather than handed to GetCultureInfo.
            if (string.IsNullOrWhiteSpace(code))
                continue;

            var lookupCode = code;
            // Only the exact tag "zh" is rewritten; tags such as "zh-TW" go through the parent
            // walk unchanged.
            if (lookupCode.Equals("zh", StringComparison.OrdinalIgnoreCase))
                lookupCode = "zh-Hans"; // plain "zh" is ambiguous; default to Simplified

            CultureInfo culture;
            try
            {
                // A tag the runtime cannot resolve is dropped instead of failing the whole call.
                culture = CultureInfo.GetCultureInfo(lookupCode);
            }
            catch (CultureNotFoundException)
            {
                continue;
            }

            // Resolve through parent chain to the supported common locale
            for (var current = culture;
                 !Equals(current, CultureInfo.InvariantCulture);
                 current = current.Parent)
            {
                // An exact name wins first; otherwise the first listed entry whose parent is the
                // current culture is taken. For "de-DE" there is no exact entry and no child, so
                // the walk moves to "de", which is listed. For "en" there is no "en" entry, but
                // en-US has parent en and precedes en-GB, so en-US is chosen. The loop stops at
                // InvariantCulture, whose parent is itself, so it ends even when nothing matches.
                if (CommonLanguagesDict.TryGetValue(current.Name, out var match)
                    || (match = CommonLanguages.FirstOrDefault(c => Equals(c.Parent, current))) != null)
                {
                    matchedLocaleNames.Add(match.Name);
                    break;
                }
            }
        }

        // English is added only when requested and no code matched; a single match suppresses it.
        if (matchedLocaleNames.Count == 0 && fallbackToEnglish)
        {
            matchedLocaleNames.Add("en-US");
        }

        // Order results by CommonLanguages declaration order for stable output
        var result = new HashSet<CultureInfo>();
        // Only names present in CommonLanguages survive this pass, and the returned set holds
        // those same culture instances.
        foreach (var lang in CommonLanguages)
        {
            if (matchedLocaleNames.Contains(lang.Name))
                result.Add(lang);
        }

        // Empty input, or input with no match and fallbackToEnglish false, yields an empty set.
        return result;
    }
}
