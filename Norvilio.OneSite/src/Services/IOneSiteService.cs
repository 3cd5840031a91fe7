/*
 * Declares an asynchronous contract to create, read, list, update, set live and delete sites, with
 * single sites addressed by a long id and read as raw JSON.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.OneSite.Services;

public interface IOneSiteService
{
    Task<long> CreateAsync(OneSiteApiCreateRequest request, CancellationToken cancellationToken = default);
    Task UpdateAsync(OneSiteApiUpdateRequest request, CancellationToken cancellationToken = default);
    Task SetLiveAsync(OneSiteApiSetLiveRequest request, CancellationToken cancellationToken = default);
    Task<System.Text.Json.Nodes.JsonObject> GetAsync(long siteId, CancellationToken cancellationToken = default);
    Task<List<OneSiteApiSiteItem>> GetListAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// This overload writes a whole JSON object for a given id, unlike the typed request overload
    /// above; delete takes no cancellation token.
    /// </summary>
    Task UpdateAsync(long siteId, System.Text.Json.Nodes.JsonObject site, CancellationToken cancellationToken = default);
    Task DeleteAsync(long siteId);
}
