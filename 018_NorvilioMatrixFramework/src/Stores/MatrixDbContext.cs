using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Business;
using Norvilio.SocialSdk;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Stores;

/// <summary>
/// The matrix database (SQLite under the system data folder): accounts, environments, proxies and tags.
/// </summary>
public class MatrixDbContext(DbContextOptions<MatrixDbContext> options) : DbContext(options)
{
    public DbSet<MatrixAccount> Accounts => Set<MatrixAccount>();

    public DbSet<MatrixBrowser> Browsers => Set<MatrixBrowser>();

    public DbSet<MatrixProxy> Proxies => Set<MatrixProxy>();

    public DbSet<MatrixTag> Tags => Set<MatrixTag>();

    public DbSet<BusinessScope> BusinessScopes => Set<BusinessScope>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MatrixAccount>(entity =>
        {
            entity.Property(x => x.Platform).HasConversion(x => x.Id, x => SocialPlatform.GetPlatform(x));
            entity.Property(x => x.ExtensionData).HasJsonConversion(true);
            entity.Property(x => x.CookiesCache).HasJsonConversion(true);
            entity.Ignore(x => x.Tags);
        });
        modelBuilder.Entity<MatrixBrowser>(entity =>
        {
            entity.Ignore(x => x.Tags);
            entity.Ignore(x => x.Proxy);
            entity.Ignore(x => x.LinkedAccounts);
        });
    }
}
