using Norvilio.Identity;
using Norvilio.SocialSdk.Official;
using Welrevel.Extensions.Http;

namespace Norvilio.Omni.Services;

/// <summary>
/// Reads what Omni keeps: accounts, bots, posts and their schedules, comments and chats. Lists of
/// posts, comments and messages are pages older than <c>until</c> (unix seconds, 0 for the newest).
/// </summary>
internal class OmniQueryService(IHttpClientFactory httpClientFactory, AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniQueryService
{
    private Task<List<T>> GetListAsync<T>(string path, CancellationToken cancellationToken)
        => ReadAsync<List<T>>(client => client.GetAsync(path, cancellationToken), cancellationToken);

    public Task<List<OmniApiBot>> GetBotsAsync(CancellationToken cancellationToken)
        => GetListAsync<OmniApiBot>("query/bot", cancellationToken);

    public Task<List<OmniApiAccount>> GetAccountsAsync(bool loadState, CancellationToken cancellationToken)
        => GetListAsync<OmniApiAccount>($"query/account?state={loadState}", cancellationToken);

    public Task<List<OmniApiChatConversation>> GetChatConversationsAsync(CancellationToken cancellationToken)
        => GetListAsync<OmniApiChatConversation>("query/chat", cancellationToken);

    public Task<List<OmniApiPost>> GetPostsAsync(long until, int limit, CancellationToken cancellationToken)
        => GetListAsync<OmniApiPost>($"query/post?until={until}&limit={limit}", cancellationToken);

    public Task<List<OmniApiPost>> GetScheduledPostsAsync(CancellationToken cancellationToken)
        => GetListAsync<OmniApiPost>("query/post/scheduled", cancellationToken);

    public Task<List<OmniApiPost>> GetAccountPostsAsync(long accountId, long until, int limit, CancellationToken cancellationToken)
        => GetListAsync<OmniApiPost>($"query/account/{accountId}/post?until={until}&limit={limit}", cancellationToken);

    public Task<List<OmniApiComment>> GetAccountCommentsAsync(long accountId, long until, int limit, CancellationToken cancellationToken)
        => GetListAsync<OmniApiComment>($"query/account/{accountId}/comment?until={until}&limit={limit}", cancellationToken);

    public Task<List<OmniApiComment>> GetPostCommentsAsync(SocialOfficialApiPlatformId platformId, string postRawId, long until, int limit, CancellationToken cancellationToken)
        => GetListAsync<OmniApiComment>($"query/post/{platformId}/{Uri.EscapeDataString(postRawId)}/comment?until={until}&limit={limit}", cancellationToken);

    public Task<List<OmniApiComment>> GetCommentsAsync(long until, int limit, CancellationToken cancellationToken)
        => GetListAsync<OmniApiComment>($"query/comment?until={until}&limit={limit}", cancellationToken);

    public Task<bool> HasCommentsUnreadAsync(CancellationToken cancellationToken)
        => ReadAsync<bool>(client => client.GetAsync("query/comment/unread", cancellationToken), cancellationToken);

    public Task<List<OmniApiChatMessage>> GetChatMessagesAsync(long conversationId, long since, long until, CancellationToken cancellationToken)
        => GetListAsync<OmniApiChatMessage>($"query/chat/{conversationId}/message?since={since}&until={until}", cancellationToken);

    /// <summary>
    /// Null when there is no such schedule.
    /// </summary>
    public async Task<OmniApiPostSchedule?> FindPostScheduleAsync(long scheduleId, CancellationToken cancellationToken)
    {
        using var client = CreateHttpClient();
        using var response = await client.GetAsync($"query/post/schedule/{scheduleId}", cancellationToken).ConfigureAwait(false);
        return await response.ReadFromApiResultAsync<OmniApiPostSchedule>(cancellationToken).ConfigureAwait(false);
    }

    public Task<List<OmniApiPostSchedule>> GetPostSchedulesAsync(CancellationToken cancellationToken = default)
        => GetListAsync<OmniApiPostSchedule>("query/post/schedule", cancellationToken);
}
