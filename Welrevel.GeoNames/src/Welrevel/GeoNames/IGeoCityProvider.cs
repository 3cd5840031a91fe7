namespace Welrevel.GeoNames;

public interface IGeoCityProvider
{
    /// <summary>
    /// 根据国家代码获取城市列表
    /// </summary>
    /// <param name="countryCode">ISO 3166-1 alpha-2 国家代码</param>
    /// <param name="maxCount">最大数量</param>
    List<GeoCityInfo> GetCities(string countryCode, int maxCount = 0);
}
