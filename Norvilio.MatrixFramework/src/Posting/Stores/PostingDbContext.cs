using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Posting.Schedule;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Posting.Stores;

/// <summary>
/// The posting database (SQLite under the system data folder): publish records and scheduled posts.
/// </summary>
public class PostingDbContext(DbContextOptions<PostingDbContext> options) : DbContext(options)
{
    public DbSet<PostPublishRecord> Records => Set<PostPublishRecord>();

    public DbSet<PostingScheduledTask> ScheduledTasks => Set<PostingScheduledTask>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PostingScheduledTask>(entity =>
        {
            entity.Property(x => x.Trigger).HasJsonConversion();
            entity.Property(x => x.StartParameters).HasJsonConversion();
            entity.Ignore(x => x.BusinessScope);
            entity.Ignore(x => x.NextAt);
        });
    }
}
