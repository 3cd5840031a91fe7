/*
 * EF Core context whose Cities set maps GeoCityInfo rows keyed on Id; GeoCityProvider creates one
 * per query through the registered factory.
 */
using Microsoft.EntityFrameworkCore;

namespace Welrevel.GeoNames.Internal;

internal class GeoNameDbContext : DbContext
{
    public GeoNameDbContext(DbContextOptions<GeoNameDbContext> options)
        : base(options)
    {
    }

    public DbSet<GeoCityInfo> Cities { get; set; } = null!;

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<GeoCityInfo>(entity =>
        {
            entity.HasKey(x => x.Id);
            // 为国家码添加索引，大幅提升按国查询的速度
            entity.HasIndex(x => x.CountryCode);
        });
    }
}
