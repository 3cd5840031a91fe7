/*
 * Returns a country's cities, most populous first, from SQLite through a fresh context per query,
 * and keeps each result list in a static dictionary shared by every instance with no eviction.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using Welrevel.GeoNames.Internal;

namespace Welrevel.GeoNames;

internal class GeoCityProvider : IGeoCityProvider
{
    public GeoCityProvider(IDbContextFactory<GeoNameDbContext> dbFactory)
    {
        _dbFactory = dbFactory;
    }

    private IDbContextFactory<GeoNameDbContext> _dbFactory;
    private static readonly ConcurrentDictionary<string, List<GeoCityInfo>> _cityCache = new();

    public List<GeoCityInfo> GetCities(string countryCode, int maxCount = 0)
    {
        // The key joins both arguments, so "US:0" and "US:10" are cached separately; callers with
        // the same key get the same List instance, and a maxCount of zero or less means no limit.
        return _cityCache.GetOrAdd($"{countryCode}:{maxCount}", _ =>
        {
            using var context = _dbFactory.CreateDbContext();

            // 1. 使用 AsNoTracking(): 
            // 因为这里只读取数据，无需 EF Core 的变更追踪开销，这会提升大表的查询性能。
            var query = context.Cities
                .AsNoTracking()
                .Where(x => x.CountryCode == countryCode)
                .OrderByDescending(x => x.Population);

            // 2. 在数据库端执行 SQL 查询:
            return (maxCount > 0 ? query.Take(maxCount) : query).ToList();
        });
    }
}
