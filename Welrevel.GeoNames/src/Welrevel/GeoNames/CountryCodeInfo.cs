/*
 * Looks up country records in a shared frozen map, trying the query as a map key, then as an exact
 * name or alias, then as a substring; each record also serves as a region scope holding only its
 * own two-letter code.
 */
using System.Collections.Frozen;
using System.Collections.ObjectModel;

namespace Welrevel.GeoNames;

/// <summary>
/// 不要使用 record，这个类按引用相等才合理
/// </summary>
public sealed partial class CountryCodeInfo : IRegionScope
{
    /// <summary>
    /// Find's first step uses this dictionary's own key comparer.
    /// </summary>
    public static readonly FrozenDictionary<string, CountryCodeInfo> Map = GeoNames.CcAlpha2ToZh;
    public required string ContinentCode { get; init; }
    public required string SubRegionCode { get; init; }
    public required string CnShort { get; init; }
    public required string CnFull { get; init; }
    public required string EnShort { get; init; }
    public string[]? Alias { get; init; }
    public required string EnFull { get; init; }
    public required string Alpha2 { get; init; }
    public required string Alpha3 { get; init; }
    public required int Numeric { get; init; }
    public required ReadOnlySet<string> Languages { get; init; }
    public required string PhoneCode { get; init; }

    public bool Contains(string countryCode)
    {
        // Ignores case, so "cn" matches a record whose Alpha2 is "CN".
        return string.Equals(Alpha2, countryCode, StringComparison.OrdinalIgnoreCase);
    }

    public static CountryCodeInfo? Find(string countryName)
    {
        if (Map.TryGetValue(countryName, out var r))
        {
            return r;
        }
        // Names must match exactly and with case; only aliases ignore case.
        r = Map.Values.FirstOrDefault(x =>
            x.EnShort.Equals(countryName) ||
            x.CnShort.Equals(countryName) ||
            x.EnFull.Equals(countryName)
            || x.CnFull.Equals(countryName)
            || x.Alias != null && x.Alias.Contains(countryName, StringComparer.OrdinalIgnoreCase)
        );
        if (r != null)
        {
            return r;
        }

        // Last resort: an empty query matches the first record enumerated, and Chinese names are
        // compared ordinally.
        return Map.Values.FirstOrDefault(x =>
            x.EnShort.Contains(countryName, StringComparison.OrdinalIgnoreCase) ||
            x.EnFull.Contains(countryName, StringComparison.OrdinalIgnoreCase) ||
            x.CnShort.Contains(countryName) ||
            x.CnFull.Contains(countryName));
    }
}
