/*
 * Extends the site contract with a list query that can be limited to live sites.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.OneSite.Services;

public interface IOneSiteTemplateService : IOneSiteService
{
    Task<List<OneSiteApiSiteItem>> GetListAsync(bool liveOnly, CancellationToken cancellationToken);
}
