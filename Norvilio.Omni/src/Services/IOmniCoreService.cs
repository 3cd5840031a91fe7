/*
 * Contract for operations against the official social platforms, keyed by internal long ids for
 * accounts, posts, comments, replies and conversations. Authorization has a redirect route, where
 * a URL is built from a state string and an optional mode, and a QR route, whose state is queried
 * by token and ticket. Bulk reads come back as async streams of AsyncEnumerableResult items with a
 * limit, while writes and lookups are single awaited tasks. Every member takes a cancellation
 * token that defaults to none.
 */
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Official;

namespace Norvilio.Omni.Services;

public interface IOmniCoreService
{
    /// <summary>
    /// Takes an API key for the platform directly, in contrast to the URL and QR methods below,
    /// which take a state string instead.
    /// </summary>
    Task AuthorizeAsync(SocialOfficialApiPlatformId platformId, SocialAuthApiKey apiKey, CancellationToken cancellationToken = default);

    Task<string> GetAuthorizeUrlAsync(SocialOfficialApiPlatformId platformId, string state, byte? mode, CancellationToken cancellationToken = default);

    Task<SocialAuthQrCode> GetAuthorizeQrCodeAsync(SocialOfficialApiPlatformId platformId, string state, CancellationToken cancellationToken = default);

    /// <summary>
    /// Keyed by token and ticket rather than by the state string passed when the QR code was
    /// requested.
    /// </summary>
    Task<SocialAuthQrCodeState> GetAuthorizeQrCodeStateAsync(SocialOfficialApiPlatformId platformId, string token, string ticket, CancellationToken cancellationToken = default);

    /// <summary>
    /// The channel is named by a string identifier within the account and the result describes the
    /// added channel, while removal takes a channel id string.
    /// </summary>
    Task<SocialChannelInfo> AddAccountChannelAsync(long accountId, string channelIdentifier, CancellationToken cancellationToken = default);

    Task RemoveAccountChannelAsync(long accountId, string channelId, CancellationToken cancellationToken = default);

    Task DeleteAccountAsync(long accountId, CancellationToken cancellationToken = default);

    Task EnableAccountAsync(long accountId, bool enable, CancellationToken cancellationToken = default);

    Task SetAccountDeauthorizedAsync(long accountId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Each yielded item is wrapped in AsyncEnumerableResult; comments come back as OmniApiReply,
    /// the same type used by the per-post comment stream.
    /// </summary>
    IAsyncEnumerable<AsyncEnumerableResult<OmniApiPost>> RetrievePostsAsync(long accountId, int limit, CancellationToken cancellationToken = default);

    IAsyncEnumerable<AsyncEnumerableResult<OmniApiReply>> RetrieveCommentsAsync(long accountId, int limit, CancellationToken cancellationToken = default);

    IAsyncEnumerable<AsyncEnumerableResult<OmniApiReply>> RetrievePostCommentsAsync(long postId, int limit, CancellationToken cancellationToken = default);

    /// <summary>
    /// Publishing returns an OmniApiPublishResult, whereas CreatePostContentAsync returns only the
    /// id of the created content.
    /// </summary>
    Task<OmniApiPublishResult> PostPublishAsync(OmniApiPostPublishRequest request, CancellationToken cancellationToken = default);

    Task<OmniApiId> CreatePostContentAsync(OmniApiPostContentCreationRequest request, CancellationToken cancellationToken = default);

    Task<SocialUserStats> GetUserInsightAsync(long accountId, CancellationToken cancellationToken = default);

    Task<SocialUserInfo> GetUserInfoAsync(long accountId, CancellationToken cancellationToken = default);

    Task<SocialPostStats> GetPostInsightAsync(long postId, CancellationToken cancellationToken = default);

    Task DeletePostAsync(long postId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Comments and replies to comments have separate delete and hide calls, each taking its own
    /// long id.
    /// </summary>
    Task DeleteCommentAsync(long commentId, CancellationToken cancellationToken = default);

    Task HideCommentAsync(long commentId, CancellationToken cancellationToken = default);

    Task<OmniApiCommentReply> ReplyCommentAsync(long commentId, string text, CancellationToken cancellationToken = default);

    Task DeleteCommentReplyAsync(long replyId, CancellationToken cancellationToken = default);

    Task HideCommentReplyAsync(long replyId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes only the flag and no comment id, unlike the conversation variant below, which names
    /// one conversation.
    /// </summary>
    Task SetCommentReadedAsync(bool readed, CancellationToken cancellationToken = default);

    Task SetConversationReadedAsync(long conversationId, bool readed, CancellationToken cancellationToken = default);

    Task DeleteConversationAsync(long conversationId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sends text into a conversation given by id and returns an OmniApiChatMessage.
    /// </summary>
    Task<OmniApiChatMessage> SendMessageAsync(long conversationId, string text, CancellationToken cancellationToken = default);
}
