/*
 * Treats regions and countries as one scope type. Merge reduces a mixed selection by dropping
 * sub-regions and countries that a chosen top-level region or sub-region already covers; the
 * comparer gives countries their own equality and regions a code-pair equality; the JSON converter
 * stores each scope as one string, marking regions with an "r-" prefix.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Welrevel.GeoNames;

[JsonConverter(typeof(RegionScopeJsonConverter))]
public interface IRegionScope
{
    static readonly IEqualityComparer<IRegionScope> EqualityComparer = new DefaultEqualityComparer();

    string ContinentCode { get; }
    string? SubRegionCode { get; }

    bool Contains(string countryCode);

    /// <summary>
    /// A region expands to its countries; any other scope is cast to a single country.
    /// </summary>
    HashSet<CountryCodeInfo> GetCountries()
    {
        return this is RegionCodeInfo regionCode
            ? regionCode.GetCountries()
            : [(CountryCodeInfo)this];
    }

    static HashSet<IRegionScope> Merge(HashSet<RegionCodeInfo> regions, HashSet<CountryCodeInfo> countries)
    {
        if (regions.Count == 0)
        {
            return countries.Cast<IRegionScope>().ToHashSet();
        }
        // With no countries, the regions are returned unchanged only when every one is top-level;
        // otherwise sub-regions still have to be checked against their parents.
        if (countries.Count == 0 && regions.All(x => x.ParentCode == null))
        {
            return regions.Cast<IRegionScope>().ToHashSet();
        }

        var fatherRegions = regions.Where(x => x.ParentCode == null).ToList();
        var sonRegions = regions.Where(x => x.ParentCode != null).ToList();

        // 大区全部保留，子区仅在其所属大区未被选中时保留
        var result = new HashSet<IRegionScope>();
        foreach (var code in fatherRegions)
        {
            result.Add(code);
        }
        foreach (var region in sonRegions)
        {
            if (!fatherRegions.Any(c => c.Code == region.ParentCode))
            {
                result.Add(region);
            }
        }

        foreach (var country in countries)
        {
            // Coverage compares a region's Code with the country's ContinentCode for top-level
            // regions and its SubRegionCode for sub-regions; e.g. top-level E, sub-region W whose
            // ParentCode is E's Code, and a country whose ContinentCode equals E's Code yield just
            // {E}.
            var addByFather = fatherRegions.Any(c => c.Code == country.ContinentCode);
            var addBySon = sonRegions.Any(r => r.Code == country.SubRegionCode);
            if (!addByFather && !addBySon)
            {
                result.Add(country);
            }
        }

        return result;
    }

    private class DefaultEqualityComparer : IEqualityComparer<IRegionScope>
    {
        public bool Equals(IRegionScope? x, IRegionScope? y)
        {
            if (x is null && y is null) return true;
            if (x is null || y is null) return false;
            if (x is CountryCodeInfo cx && y is CountryCodeInfo cy)
            {
                return cx.Equals(cy);
            }
            // A country never equals a region; two regions are equal when both ContinentCode and
            // SubRegionCode match, consistent with GetHashCode.
            if (x is CountryCodeInfo || y is CountryCodeInfo) return false;
            return x.ContinentCode == y.ContinentCode && x.SubRegionCode == y.SubRegionCode;
        }
        public int GetHashCode([DisallowNull] IRegionScope obj)
            => obj is CountryCodeInfo cs
            ? cs.GetHashCode()
            : HashCode.Combine(obj.ContinentCode, obj.SubRegionCode);
    }
}

internal sealed class RegionScopeJsonConverter : JsonConverter<IRegionScope>
{
    public override IRegionScope? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var code = reader.GetString();
        if (code == null) return null;
        // Strings starting with "r-" are region codes once the prefix is stripped; any other
        // string is looked up as a country, giving null when absent.
        if (code.StartsWith("r-"))
        {
            code = code[2..];
            return RegionCodeInfo.GetOrDefault(code)!;
        }
        else
        {
            CountryCodeInfo.Map.TryGetValue(code, out var country);
            return country;
        }
    }

    public override void Write(Utf8JsonWriter writer, IRegionScope value, JsonSerializerOptions options)
    {
        if (value is RegionCodeInfo region)
        {
            writer.WriteStringValue("r-" + region.Code);
        }
        else if (value is CountryCodeInfo country)
        {
            writer.WriteStringValue(country.Alpha2);
        }
    }
}
