/*
 * Quick reply contract: all replies come back in one list, creation returns an OmniApiId, and
 * deletion takes no cancellation token.
 */
namespace Norvilio.Omni.Services;

public interface IOmniQuickReplyService
{
    Task<List<OmniApiQuickReply>> GetAllAsync(CancellationToken cancellationToken);

    Task<OmniApiId> CreateAsync(OmniApiQuickReplyCreationRequest request, CancellationToken cancellationToken);

    Task UpdateAsync(OmniApiQuickReplyUpdateRequest request, CancellationToken cancellationToken);

    Task DeleteAsync(long replyId);
}
