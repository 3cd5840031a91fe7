/*
 * RegionCodeInfo models a fixed two-level region tree. Entries without a ParentCode act as
 * continents, and entries with one are sub-regions of that parent. Membership and country listing
 * both go through CountryCodeInfo.Map: a top-level region matches a country's ContinentCode, and a
 * sub-region matches its SubRegionCode. Global is kept outside All, and GetOrDefault checks it
 * separately.
 */
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace Welrevel.GeoNames;

public sealed class RegionCodeInfo : IRegionScope
{
    public required string Code { get; init; }

    public required string CnName { get; init; }

    public required string EnName { get; init; }

    public string? ParentCode { get; init; }

    /// <summary>
    /// For a sub-region the parent is reported as the continent, e.g. Northern Africa (015, parent
    /// 002) gives ContinentCode "002" and SubRegionCode "015", while Asia (142) gives ContinentCode
    /// "142" and SubRegionCode null.
    /// </summary>
    string IRegionScope.ContinentCode => ParentCode ?? Code;
    string? IRegionScope.SubRegionCode => ParentCode != null ? Code : null;

    /// <summary>
    /// With a private constructor, instances can only be created inside this class, so the static
    /// Global and All fields are the only regions that exist.
    /// </summary>
    private RegionCodeInfo() { }

    public bool Contains(string countryCode)
    {
        // An empty code returns false before any lookup; a null code would throw here on Length.
        if (countryCode.Length == 0) return false;
        // The input is upper-cased before the lookup, so "cn" is looked up as "CN".
        var trueCode = countryCode.ToUpper();
        if (!CountryCodeInfo.Map.TryGetValue(trueCode, out var countryInfo))
        {
            // A code missing from the country map counts as not contained rather than raising an
            // error.
            return false;
        }
        // Top-level regions compare the country's continent, and sub-regions compare its
        // sub-region, so a country belongs to both its continent and its sub-region.
        if (this.ParentCode == null)
        {
            return countryInfo.ContinentCode == Code;
        }
        return countryInfo.SubRegionCode == Code;
    }

    /// <summary>
    /// Each call scans every value in the country map and returns a new set, using the same
    /// continent-versus-sub-region choice as Contains; no match yields an empty set.
    /// </summary>
    public HashSet<CountryCodeInfo> GetCountries()
    {
        if (this.ParentCode == null)
        {
            return CountryCodeInfo.Map.Values
                .Where(x => x.ContinentCode == this.Code)
                .ToHashSet();
        }
        else
        {
            return CountryCodeInfo.Map.Values
              .Where(x => x.SubRegionCode == this.Code)
              .ToHashSet();
        }
    }

    /// <summary>
    /// Global
    /// </summary>
    public static readonly RegionCodeInfo Global = new RegionCodeInfo
    {
        Code = "001",
        CnName = "全球",
        EnName = "Global",
    };
    /// <summary>
    /// 全部的全局区域 (不包含世界)
    /// </summary>
    public static readonly ReadOnlySet<RegionCodeInfo> All = [
        // 6 大
        new RegionCodeInfo { Code = "142", CnName = "亚洲", EnName = "Asia" },
        new RegionCodeInfo { Code = "150", CnName = "欧洲", EnName = "Europe" },
        new RegionCodeInfo { Code = "019", CnName = "美洲", EnName = "Americas" },
        new RegionCodeInfo { Code = "002", CnName = "非洲", EnName = "Africa" },
        new RegionCodeInfo { Code = "009", CnName = "大洋洲", EnName = "Oceania" },
        new RegionCodeInfo { Code = "010", CnName = "南极洲", EnName = "Antarctica" },
        // 非洲
        new RegionCodeInfo { Code = "015", CnName = "北非", EnName = "Northern Africa", ParentCode = "002" },
        new RegionCodeInfo { Code = "011", CnName = "西非", EnName = "Western Africa", ParentCode = "002" },
        new RegionCodeInfo { Code = "014", CnName = "东非", EnName = "Eastern Africa", ParentCode = "002" },
        new RegionCodeInfo { Code = "017", CnName = "中非", EnName = "Middle Africa", ParentCode = "002" },
        new RegionCodeInfo { Code = "018", CnName = "南非", EnName = "Southern Africa", ParentCode = "002" },
        // 美洲
        new RegionCodeInfo { Code = "003", CnName = "北美洲", EnName = "Northern America", ParentCode = "019" },
        new RegionCodeInfo { Code = "013", CnName = "中美洲", EnName = "Central America", ParentCode = "019" },
        new RegionCodeInfo { Code = "005", CnName = "南美洲", EnName = "South America", ParentCode = "019" },
        new RegionCodeInfo { Code = "029", CnName = "加勒比地区", EnName = "Caribbean", ParentCode = "019" },
        // 亚洲
        new RegionCodeInfo { Code = "030", CnName = "东亚", EnName = "Eastern Asia", ParentCode = "142" },
        new RegionCodeInfo { Code = "034", CnName = "南亚", EnName = "Southern Asia", ParentCode = "142" },
        new RegionCodeInfo { Code = "035", CnName = "东南亚", EnName = "South-Eastern Asia", ParentCode = "142" },
        new RegionCodeInfo { Code = "143", CnName = "中亚", EnName = "Central Asia", ParentCode = "142" },
        new RegionCodeInfo { Code = "145", CnName = "西亚", EnName = "Western Asia", ParentCode = "142" },
        // 欧洲
        new RegionCodeInfo { Code = "154", CnName = "北欧", EnName = "Northern Europe", ParentCode = "150" },
        new RegionCodeInfo { Code = "151", CnName = "东欧", EnName = "Eastern Europe", ParentCode = "150" },
        new RegionCodeInfo { Code = "155", CnName = "西欧", EnName = "Western Europe", ParentCode = "150" },
        new RegionCodeInfo { Code = "039", CnName = "南欧", EnName = "Southern Europe", ParentCode = "150" },
        // 大洋洲
        new RegionCodeInfo { Code = "053", CnName = "澳大利亚与新西兰", EnName = "Australia and New Zealand", ParentCode = "009" },
        new RegionCodeInfo { Code = "054", CnName = "美拉尼西亚", EnName = "Melanesia", ParentCode = "009" },
        new RegionCodeInfo { Code = "057", CnName = "密克罗尼西亚", EnName = "Micronesia", ParentCode = "009" },
        new RegionCodeInfo { Code = "061", CnName = "波利尼西亚", EnName = "Polynesia", ParentCode = "009" },
        new RegionCodeInfo { Code = "010", CnName = "南极洲", EnName = "Antarctica", ParentCode = "010" }
    ];

    /// <summary>
    /// Global is tested first because All does not contain it, and otherwise All is searched
    /// linearly: "001" gives Global, "030" gives Eastern Asia, and an unknown code such as "999"
    /// gives null.
    /// </summary>
    public static RegionCodeInfo? GetOrDefault(string code) => code == Global.Code ? Global : All.FirstOrDefault(x => x.Code == code);
}
