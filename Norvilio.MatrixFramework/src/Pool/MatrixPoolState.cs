using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Stores;
using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Pool;

/// <summary>
/// The run mode and the per-platform risk limits and account pools of the matrix.
/// </summary>
public class MatrixPoolState(MatrixState matrix, IDbContextFactory<MatrixUsageDbContext> usageDbFactory)
{
    private readonly ConcurrentDictionary<SocialPlatformId, RiskLimitSettings> _settings = new();
    private readonly ConcurrentDictionary<SocialPlatformId, MatrixAccountPool> _pools = new();
    private readonly SemaphoreSlim _saving = new(1, 1);
    private bool _created;

    public RunMode RunMode { get; set; }

    public ConcurrencyOptions ConcurrencyOptions { get; } = new();

    internal MatrixState Matrix => matrix;

    public RiskLimitSettings GetRiskLimitSettings(SocialPlatformId platformId)
        => _settings.GetOrAdd(platformId, Load);

    /// <summary>
    /// The accounts of one platform, handed out by the risk limits.
    /// </summary>
    public MatrixAccountPool GetPool(SocialPlatformId platformId)
        => _pools.GetOrAdd(platformId, x => new MatrixAccountPool(this, x));

    internal MatrixUsageDbContext CreateDbContext()
    {
        var db = usageDbFactory.CreateDbContext();
        lock (_saving)
        {
            if (!_created)
            {
                db.Database.EnsureCreated();
                _created = true;
            }
        }

        return db;
    }

    private RiskLimitSettings Load(SocialPlatformId platformId)
    {
        using var db = CreateDbContext();
        var record = db.RiskLimits.Find((long)platformId);
        var settings = record == null ? new RiskLimitSettings() : JsonSerializer.Deserialize<RiskLimitSettings>(record.Content)!;
        settings.Attach(this, platformId);
        return settings;
    }

    internal async Task SaveAsync(RiskLimitSettings settings)
    {
        await _saving.WaitAsync().ConfigureAwait(false);
        try
        {
            await using var db = CreateDbContext();
            var id = (long)settings.PlatformId;
            var record = await db.RiskLimits.FindAsync(id).ConfigureAwait(false);
            if (record == null)
            {
                db.RiskLimits.Add(record = new MatrixRiskLimitRecord { Id = id });
            }

            record.Content = JsonSerializer.Serialize(settings);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        finally
        {
            _saving.Release();
        }
    }
}
