using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Flow.Schedule;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Flow.Stores;

/// <summary>
/// The flow database (SQLite under the system data folder).
/// </summary>
public class AutoflowDbContext(DbContextOptions<AutoflowDbContext> options) : DbContext(options)
{
    public DbSet<Autoflow> Flows => Set<Autoflow>();

    public DbSet<AutoflowSearchTerm> SearchTerms => Set<AutoflowSearchTerm>();

    public DbSet<RiskRecord> RiskRecords => Set<RiskRecord>();

    public DbSet<AutoflowScheduledTask> ScheduledTasks => Set<AutoflowScheduledTask>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Autoflow>(entity =>
        {
            entity.Ignore(x => x.BusinessScope);
            entity.Property(x => x.Options).HasJsonConversion(true);
        });
        modelBuilder.Entity<AutoflowScheduledTask>(entity =>
        {
            entity.Property(x => x.Trigger).HasJsonConversion();
            entity.Property(x => x.StartParameters).HasJsonConversion();
            entity.Ignore(x => x.NextAt);
        });
    }
}
