/*
 * Registers a singleton IGeoCityProvider and a singleton GeoNameDbContext factory for the SQLite
 * file geo.data.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Welrevel.GeoNames.Internal;

namespace Welrevel.GeoNames;

public static class GenNameServiceCollectionExtensions
{
    public static IServiceCollection AddGeoDataProvider(this IServiceCollection services)
    {
        return services
            .AddSingleton<IGeoCityProvider, GeoCityProvider>()
            .AddDbContextFactory<GeoNameDbContext>(builder =>
                {
                    // The path is relative, so SQLite resolves it against the process working
                    // directory.
                    builder.UseSqlite("Data Source=geo.data");
                }
                , ServiceLifetime.Singleton);
    }
}
