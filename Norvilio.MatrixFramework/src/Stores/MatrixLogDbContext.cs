using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Stores;

/// <summary>
/// The finished task runs, shown in an account's task log.
/// </summary>
public class MatrixLogDbContext(DbContextOptions<MatrixLogDbContext> options) : DbContext(options)
{
    public DbSet<MatrixTaskLog> TaskLogs { get; set; } = null!;

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        => configurationBuilder.Properties<DateTimeOffset>().HaveConversion<UnixTimeMillisecondsConverter>();
}

public class MatrixTaskLog
{
    public long Id { get; set; }

    public long TaskId { get; set; }

    public Guid? AccountId { get; set; }

    public string Name { get; set; } = string.Empty;

    public MatrixTaskStatus Status { get; set; }

    public DateTimeOffset StartedAt { get; set; }

    public DateTimeOffset EndedAt { get; set; }

    /// <summary>
    /// The error of a failed run.
    /// </summary>
    public string? Message { get; set; }
}
