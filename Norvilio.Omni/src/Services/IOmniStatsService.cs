/*
 * Single call returning a list of OmniApiStats, with an optional cancellation token.
 */
namespace Norvilio.Omni.Services;

public interface IOmniStatsService
{
    Task<List<OmniApiStats>> GetStatsAsync(CancellationToken cancellationToken = default);
}
