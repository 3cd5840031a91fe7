using Microsoft.EntityFrameworkCore;
using Norvilio.MatrixFramework.Stores;
using SourceGeneration.ChangeTracking;

namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// The user's businesses, read from the matrix database at start.
/// </summary>
[ChangeTracking]
public partial class BusinessScopeManager(IDbContextFactory<MatrixDbContext> dbFactory)
{
    public partial ChangeTrackingList<BusinessScope> BusinessScopes { get; set; } = [];

    /// <summary>
    /// Reads the businesses; the matrix has created the database before (MatrixState.LoadAsync).
    /// </summary>
    public async Task LoadAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await dbFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        BusinessScopes = [.. await db.BusinessScopes.AsNoTracking().OrderBy(x => x.Id).ToListAsync(cancellationToken).ConfigureAwait(false)];
        AcceptChanges();
    }
}
