using Microsoft.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Flow.Stores;

/// <summary>
/// The flow database (SQLite under the system data folder).
/// </summary>
public class AutoflowDbContext(DbContextOptions<AutoflowDbContext> options) : DbContext(options)
{
    public DbSet<Autoflow> Flows => Set<Autoflow>();

    public DbSet<RiskRecord> RiskRecords => Set<RiskRecord>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Autoflow>().Ignore(x => x.BusinessScope);
    }
}
