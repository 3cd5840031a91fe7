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
public partial class AutoflowManager(IDbContextFactory<AutoflowDbContext> dbFactory, BusinessScopeManager businessScopes, ILogger<AutoflowManager> logger,
    IServiceProvider services)
{
    public partial ChangeTrackingList<Autoflow> Flows { get; set; } = [];

    /// <summary>
    /// The flow whose page is open.
    /// </summary>
    public Autoflow? CurrentFlow { get; set; }

    internal IDbContextFactory<AutoflowDbContext> DbFactory => dbFactory;

    internal IServiceProvider Services => services;

    /// <summary>
    /// Creates or updates the database and reads the flows of the loaded businesses with their
    /// search terms and the lockouts that have not ended.
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        await new DbContextMigratior(db, logger).MigrateAsync(cancellationToken).ConfigureAwait(false);
        var flows = await db.Flows.AsNoTracking().OrderBy(x => x.CreatedAt).ToListAsync(cancellationToken).ConfigureAwait(false);
        var terms = (await db.SearchTerms.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false)).ToLookup(x => x.FlowId);
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var risks = (await db.RiskRecords.AsNoTracking().Where(x => !x.IsUnlocked && x.LockoutEndAt > now)
            .ToListAsync(cancellationToken).ConfigureAwait(false)).ToLookup(x => x.FlowId);
        foreach (var flow in flows)
        {
            flow.BusinessScope = businessScopes.BusinessScopes.FirstOrDefault(x => x.Id == flow.BusinessScopeId)!;
            flow.Manager = this;
            flow.Options ??= new();
            flow.SearchTerms = [.. terms[flow.Id]];
            foreach (var term in flow.SearchTerms)
                term.Flow = flow;
            flow.RiskRecords = [.. risks[flow.Id]];
        }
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
            CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            Manager = this,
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

    /// <summary>
    /// Deletes the flow with its search terms and risk records.
    /// </summary>
    internal async Task DeleteAsync(Autoflow flow)
    {
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await db.SearchTerms.Where(x => x.FlowId == flow.Id).ExecuteDeleteAsync().ConfigureAwait(false);
            await db.RiskRecords.Where(x => x.FlowId == flow.Id).ExecuteDeleteAsync().ConfigureAwait(false);
            await db.Flows.Where(x => x.Id == flow.Id).ExecuteDeleteAsync().ConfigureAwait(false);
        }
        Flows.Remove(flow);
        AcceptChanges();
    }

    /// <summary>
    /// Saves the flow's options.
    /// </summary>
    internal async Task SaveAsync(Autoflow flow)
    {
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.Flows.Attach(flow).Property(x => x.Options).IsModified = true;
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        AcceptChanges();
    }

    internal async Task<int> AddTermsAsync(Autoflow flow, SearchTermType type, IEnumerable<string> terms, string? language)
    {
        var known = flow.SearchTerms.Where(x => x.Type == type).Select(x => x.Term).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var room = Autoflow.MaxSearchTerms - flow.SearchTerms.Count(x => x.Type == type && !x.IsDisabled);
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var added = terms
            .Select(x => type == SearchTermType.Hashtag ? x.Trim().TrimStart('#').Trim() : x.Trim())
            .Where(x => x.Length > 0 && known.Add(x))
            .Take(Math.Max(room, 0))
            .Select(x => new AutoflowSearchTerm { FlowId = flow.Id, Flow = flow, Term = x, Type = type, Language = language, CreatedAt = now })
            .ToList();
        if (added.Count == 0)
            return 0;
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.SearchTerms.AddRange(added);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        foreach (var term in added)
            flow.SearchTerms.Add(term);
        AcceptChanges();
        return added.Count;
    }

    internal async Task DisableTermsAsync(Autoflow flow, IReadOnlyList<AutoflowSearchTerm> terms)
    {
        var ids = terms.Select(x => x.Id).ToList();
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await db.SearchTerms.Where(x => ids.Contains(x.Id)).ExecuteUpdateAsync(x => x.SetProperty(t => t.IsDisabled, true)).ConfigureAwait(false);
        }
        foreach (var term in terms)
            term.IsDisabled = true;
        // The list itself is unchanged: replacing it tells its watchers.
        flow.SearchTerms = [.. flow.SearchTerms];
        AcceptChanges();
    }

    internal async Task DeleteTermsAsync(Autoflow flow, IReadOnlyList<AutoflowSearchTerm> terms)
    {
        var ids = terms.Select(x => x.Id).ToList();
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await db.SearchTerms.Where(x => ids.Contains(x.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
        }
        foreach (var term in terms)
            flow.SearchTerms.Remove(term);
        AcceptChanges();
    }
}
