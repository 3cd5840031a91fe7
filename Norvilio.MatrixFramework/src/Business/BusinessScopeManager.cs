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
        var scopes = await db.BusinessScopes.AsNoTracking().OrderBy(x => x.Id).ToListAsync(cancellationToken).ConfigureAwait(false);
        foreach (var scope in scopes)
        {
            scope.Manager = this;
            foreach (var template in scope.TextTemplates)
            {
                template.Business = scope;
                template.Translations.ForEach(x => x.Template = template);
            }
        }
        BusinessScopes = [.. scopes];
        AcceptChanges();
    }

    public async Task<BusinessScope> CreateAsync(string name, BusinessType type, string description)
    {
        var scope = new BusinessScope { Name = name, BusinessType = type, Description = description, Manager = this };
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.BusinessScopes.Add(scope);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        BusinessScopes.Add(scope);
        AcceptChanges();
        return scope;
    }

    internal async Task SaveAsync(BusinessScope scope)
    {
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.BusinessScopes.Update(scope);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    internal async Task DeleteAsync(BusinessScope scope)
    {
        await using (var db = await dbFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            db.BusinessScopes.Remove(scope);
            await db.SaveChangesAsync().ConfigureAwait(false);
        }
        BusinessScopes.Remove(scope);
        AcceptChanges();
    }
}
