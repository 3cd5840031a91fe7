using Microsoft.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Stores;

/// <summary>
/// How often each account did each operation, one row per use (or per counted batch), and the
/// risk limit settings of each platform.
/// </summary>
public class MatrixUsageDbContext(DbContextOptions<MatrixUsageDbContext> options) : DbContext(options)
{
    public DbSet<MatrixAccountUsage> AccountUsages { get; set; } = null!;

    /// <summary>
    /// Keyed by the platform id.
    /// </summary>
    public DbSet<MatrixRiskLimitRecord> RiskLimits { get; set; } = null!;

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        => configurationBuilder.Properties<DateTimeOffset>().HaveConversion<UnixTimeMillisecondsConverter>();
}

public class MatrixAccountUsage
{
    public long Id { get; set; }

    public Guid? AccountId { get; set; }

    public long? TaskId { get; set; }

    public DateTimeOffset CreationTime { get; set; }

    public long Amount { get; set; }

    public MatrixOperationType Type { get; set; }
}

/// <summary>
/// The risk limit settings of one platform, as JSON.
/// </summary>
public class MatrixRiskLimitRecord
{
    public long Id { get; set; }

    public string Content { get; set; } = string.Empty;
}
