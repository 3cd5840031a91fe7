using Norvilio.Identity;

namespace Norvilio.Omni.Services;

internal class OmniStatsService(IHttpClientFactory httpClientFactory, AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniStatsService
{
    /// <summary>
    /// The counts of the user's accounts, per platform and day.
    /// </summary>
    public Task<List<OmniApiStats>> GetStatsAsync(CancellationToken cancellationToken = default)
        => ReadAsync<List<OmniApiStats>>(client => client.GetAsync("stats", cancellationToken), cancellationToken);
}
