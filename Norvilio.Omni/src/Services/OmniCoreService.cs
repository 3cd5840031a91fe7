using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Norvilio.Identity;
using Norvilio.SocialSdk.Official;
using Welrevel.Extensions.Http;

namespace Norvilio.Omni.Services;

/// <summary>
/// Omni's work on the official APIs: authorizing accounts, their channels, posts, comments and chats.
/// </summary>
internal class OmniCoreService(IHttpClientFactory httpClientFactory, AuthState state)
    : OmniApiServiceBase(httpClientFactory, state), IOmniCoreService
{
    public Task AuthorizeAsync(SocialOfficialApiPlatformId platformId, SocialAuthApiKey apiKey, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PostAsJsonAsync($"core/authorize/{platformId}", apiKey, cancellationToken), cancellationToken);

    public async Task<string> GetAuthorizeUrlAsync(SocialOfficialApiPlatformId platformId, string state, byte? mode, CancellationToken cancellationToken = default)
        => (await ReadAsync<OmniAuthUrl>(client => client.GetAsync(
            $"core/authorize/{platformId}/url?state={Uri.EscapeDataString(state)}&mode={mode}", cancellationToken), cancellationToken).ConfigureAwait(false)).Url;

    public Task<SocialAuthQrCode> GetAuthorizeQrCodeAsync(SocialOfficialApiPlatformId platformId, string state, CancellationToken cancellationToken = default)
        => ReadAsync<SocialAuthQrCode>(client => client.GetAsync($"core/authorize/{platformId}/qrcode?state={Uri.EscapeDataString(state)}", cancellationToken), cancellationToken);

    public Task<SocialAuthQrCodeState> GetAuthorizeQrCodeStateAsync(SocialOfficialApiPlatformId platformId, string token, string ticket, CancellationToken cancellationToken = default)
        => ReadAsync<SocialAuthQrCodeState>(client => client.GetAsync(
            $"core/authorize/{platformId}/qrcode/state?token={Uri.EscapeDataString(token)}&ticket={Uri.EscapeDataString(ticket)}", cancellationToken), cancellationToken);

    public Task<SocialChannelInfo> AddAccountChannelAsync(long accountId, string channelIdentifier, CancellationToken cancellationToken = default)
        => ReadAsync<SocialChannelInfo>(client => client.PostAsync(
            $"core/account/{accountId}/channel?identifier={Uri.EscapeDataString(channelIdentifier)}", null, cancellationToken), cancellationToken);

    public Task RemoveAccountChannelAsync(long accountId, string channelId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/account/{accountId}/channel/{Uri.EscapeDataString(channelId)}", cancellationToken), cancellationToken);

    public Task DeleteAccountAsync(long accountId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/account/{accountId}", cancellationToken), cancellationToken);

    public Task EnableAccountAsync(long accountId, bool enable, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/account/{accountId}/enable?enable={enable}", null, cancellationToken), cancellationToken);

    public Task SetAccountDeauthorizedAsync(long accountId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/account/{accountId}/deauthorized", null, cancellationToken), cancellationToken);

    public IAsyncEnumerable<AsyncEnumerableResult<OmniApiPost>> RetrievePostsAsync(long accountId, int limit, CancellationToken cancellationToken = default)
        => StreamAsync<OmniApiPost>($"core/account/{accountId}/post/retrieve?limit={limit}", cancellationToken);

    public IAsyncEnumerable<AsyncEnumerableResult<OmniApiReply>> RetrieveCommentsAsync(long accountId, int limit, CancellationToken cancellationToken = default)
        => StreamAsync<OmniApiReply>($"core/account/{accountId}/comment/retrieve?limit={limit}", cancellationToken);

    public IAsyncEnumerable<AsyncEnumerableResult<OmniApiReply>> RetrievePostCommentsAsync(long postId, int limit, CancellationToken cancellationToken = default)
        => StreamAsync<OmniApiReply>($"core/post/{postId}/comment/retrieve?limit={limit}", cancellationToken);

    public Task<OmniApiPublishResult> PostPublishAsync(OmniApiPostPublishRequest request, CancellationToken cancellationToken = default)
        => ReadAsync<OmniApiPublishResult>(client => client.PostAsJsonAsync("core/post/publish", request, cancellationToken), cancellationToken);

    public Task<OmniApiId> CreatePostContentAsync(OmniApiPostContentCreationRequest request, CancellationToken cancellationToken = default)
        => ReadAsync<OmniApiId>(client => client.PostAsJsonAsync("core/post/content", request, cancellationToken), cancellationToken);

    public Task<SocialUserStats> GetUserInsightAsync(long accountId, CancellationToken cancellationToken = default)
        => ReadAsync<SocialUserStats>(client => client.GetAsync($"core/account/{accountId}/insight", cancellationToken), cancellationToken);

    public Task<SocialUserInfo> GetUserInfoAsync(long accountId, CancellationToken cancellationToken = default)
        => ReadAsync<SocialUserInfo>(client => client.GetAsync($"core/account/{accountId}/info", cancellationToken), cancellationToken);

    public Task<SocialPostStats> GetPostInsightAsync(long postId, CancellationToken cancellationToken = default)
        => ReadAsync<SocialPostStats>(client => client.GetAsync($"core/post/{postId}/insight", cancellationToken), cancellationToken);

    public Task DeletePostAsync(long postId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/post/{postId}", cancellationToken), cancellationToken);

    public Task DeleteCommentAsync(long commentId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/comment/{commentId}", cancellationToken), cancellationToken);

    public Task HideCommentAsync(long commentId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/comment/{commentId}/hide", null, cancellationToken), cancellationToken);

    public Task<OmniApiCommentReply> ReplyCommentAsync(long commentId, string text, CancellationToken cancellationToken = default)
        => ReadAsync<OmniApiCommentReply>(client => client.PostAsJsonAsync($"core/comment/{commentId}/reply", new { t = text }, cancellationToken), cancellationToken);

    public Task DeleteCommentReplyAsync(long replyId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/comment/reply/{replyId}", cancellationToken), cancellationToken);

    public Task HideCommentReplyAsync(long replyId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/comment/reply/{replyId}/hide", null, cancellationToken), cancellationToken);

    public Task SetCommentReadedAsync(bool readed, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/comment/readed?readed={readed}", null, cancellationToken), cancellationToken);

    public Task SetConversationReadedAsync(long conversationId, bool readed, CancellationToken cancellationToken = default)
        => SendAsync(client => client.PutAsync($"core/chat/{conversationId}/readed?readed={readed}", null, cancellationToken), cancellationToken);

    public Task DeleteConversationAsync(long conversationId, CancellationToken cancellationToken = default)
        => SendAsync(client => client.DeleteAsync($"core/chat/{conversationId}", cancellationToken), cancellationToken);

    public Task<OmniApiChatMessage> SendMessageAsync(long conversationId, string text, CancellationToken cancellationToken = default)
        => ReadAsync<OmniApiChatMessage>(client => client.PostAsJsonAsync($"core/chat/{conversationId}/message", new { t = text }, cancellationToken), cancellationToken);

    /// <summary>
    /// Items as the server reads them from the platform, each handed on as it arrives.
    /// </summary>
    private async IAsyncEnumerable<AsyncEnumerableResult<T>> StreamAsync<T>(string path, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        using var client = CreateHttpClient();
        using var response = await client.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        await response.EnsureApiSuccessAsync(cancellationToken).ConfigureAwait(false);
        await foreach (var item in response.Content.ReadFromJsonAsAsyncEnumerable<AsyncEnumerableResult<T>>(cancellationToken).ConfigureAwait(false))
        {
            if (item is not null)
                yield return item;
        }
    }
}
