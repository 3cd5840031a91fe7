/*
 * Query contract returning lists of bots, accounts, conversations, posts, comments, messages and
 * schedules. Paged reads take an until cursor and a limit; chat messages instead take a since and
 * until window with no limit, and unread comments reduce to one boolean.
 */
using Norvilio.SocialSdk;

namespace Norvilio.Omni.Services;

public interface IOmniQueryService
{
    Task<List<OmniApiBot>> GetBotsAsync(CancellationToken cancellationToken);

    Task<List<OmniApiAccount>> GetAccountsAsync(bool loadState, CancellationToken cancellationToken);

    Task<List<OmniApiChatConversation>> GetChatConversationsAsync(CancellationToken cancellationToken);

    Task<List<OmniApiPost>> GetPostsAsync(long until, int limit, CancellationToken cancellationToken);

    /// <summary>
    /// Unlike the other post queries, takes no until cursor or limit.
    /// </summary>
    Task<List<OmniApiPost>> GetScheduledPostsAsync(CancellationToken cancellationToken);

    Task<List<OmniApiPost>> GetAccountPostsAsync(long accountId, long until, int limit, CancellationToken cancellationToken);

    Task<List<OmniApiComment>> GetAccountCommentsAsync(long accountId, long until, int limit, CancellationToken cancellationToken);

    /// <summary>
    /// Posts are named here by platform id and raw string id, unlike the long post ids used by
    /// IOmniCoreService.
    /// </summary>
    Task<List<OmniApiComment>> GetPostCommentsAsync(SocialOfficialApiPlatformId platformId, string postRawId, long until, int limit, CancellationToken cancellationToken);

    Task<List<OmniApiComment>> GetCommentsAsync(long until, int limit, CancellationToken cancellationToken);

    Task<bool> HasCommentsUnreadAsync(CancellationToken cancellationToken);

    Task<List<OmniApiChatMessage>> GetChatMessagesAsync(long conversationId, long since, long until, CancellationToken cancellationToken);

    /// <summary>
    /// The result is nullable, so callers must handle a null schedule; GetPostSchedulesAsync lists
    /// schedules without paging.
    /// </summary>
    Task<OmniApiPostSchedule?> FindPostScheduleAsync(long scheduleId, CancellationToken cancellationToken);

    Task<List<OmniApiPostSchedule>> GetPostSchedulesAsync(CancellationToken cancellationToken = default);
}
