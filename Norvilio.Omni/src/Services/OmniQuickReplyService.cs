using System.Net.Http.Json;
using Norvilio.Identity;

namespace Norvilio.Omni.Services;

/// <summary>
/// The user's quick replies: texts kept to answer comments and messages with.
/// </summary>
internal class OmniQuickReplyService(IHttpClientFactory httpClientFactory, AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniQuickReplyService
{
    public Task<List<OmniApiQuickReply>> GetAllAsync(CancellationToken cancellationToken)
        => ReadAsync<List<OmniApiQuickReply>>(client => client.GetAsync("quickreply", cancellationToken), cancellationToken);

    public Task<OmniApiId> CreateAsync(OmniApiQuickReplyCreationRequest request, CancellationToken cancellationToken)
        => ReadAsync<OmniApiId>(client => client.PostAsJsonAsync("quickreply", request, cancellationToken), cancellationToken);

    public Task UpdateAsync(OmniApiQuickReplyUpdateRequest request, CancellationToken cancellationToken)
        => SendAsync(client => client.PutAsJsonAsync("quickreply", request, cancellationToken), cancellationToken);

    public Task DeleteAsync(long replyId)
        => SendAsync(client => client.DeleteAsync($"quickreply/{replyId}"));
}
