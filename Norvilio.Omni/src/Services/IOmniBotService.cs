/*
 * Bot management contract: creation yields an OmniApiId, while deletion takes just the id and no
 * cancellation token.
 */
namespace Norvilio.Omni.Services;

public interface IOmniBotService
{
    Task<OmniApiId> CreateAsync(OmniApiBotCreationRequest request, CancellationToken cancellationToken);

    Task UpdateAsync(OmniApiBotUpdateRequest request, CancellationToken cancellationToken);

    Task DeleteAsync(long botId);
}
