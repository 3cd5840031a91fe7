using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.SocialSdk;
using SourceGeneration.ChangeTracking;
using Welrevel.Extensions.EntityFrameworkCore;

namespace Norvilio.MatrixFramework.Flow;

/// <summary>
/// The user's flows, read from the flow database at start; the side bar lists them.
/// </summary>
[ChangeTracking]
public partial class AutoflowManager(IDbContextFactory<AutoflowDbContext> dbFactory, BusinessScopeManager businessScopes, ILogger<AutoflowManager> logger)
{
    public partial ChangeTrackingList<Autoflow> Flows { get; set; } = [];

    /// <summary>
    /// The flow whose page is open.
    /// </summary>
    public Autoflow? CurrentFlow { get; set; }

    /// <summary>
    /// Creates or updates the database and reads the flows of the loaded businesses.
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        await new DbContextMigratior(db, logger).MigrateAsync(cancellationToken).ConfigureAwait(false);
        var flows = await db.Flows.AsNoTracking().OrderBy(x => x.CreatedAt).ToListAsync(cancellationToken).ConfigureAwait(false);
        foreach (var flow in flows)
            flow.BusinessScope = businessScopes.BusinessScopes.FirstOrDefault(x => x.Id == flow.BusinessScopeId)!;
        Flows = [.. flows.Where(x => x.BusinessScope != null)];
        AcceptChanges();
    }

    /// <summary>
    /// Adds a flow of the business on the platform.
    /// </summary>
    public async Task<Autoflow> CreateAsync(SocialPlatform platform, BusinessScope business)
    {
        var flow = new Autoflow
        {
            PlatformId = platform.Id,
            BusinessScopeId = business.Id,
            BusinessScope = business,
            CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        };
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.Flows.Add(flow);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        Flows.Add(flow);
        AcceptChanges();
        return flow;
    }
}
