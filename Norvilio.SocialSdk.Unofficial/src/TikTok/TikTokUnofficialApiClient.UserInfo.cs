using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using AngleSharp.Html.Parser;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial.TikTok;

/// <summary>
/// Users: the signed-in one from a page's rehydration data or from the account API with the account's cookie,
/// and others from the user detail API.
/// </summary>
internal partial class TikTokUnofficialApiClient
{
    /// <summary>
    /// The signed-in user of the app context in the page's "__UNIVERSAL_DATA_FOR_REHYDRATION__" script; Ok(null)
    /// when the page has no such data or no user in it. Data that is not JSON throws, or with throwOnError false
    /// gives InvalidContent.
    /// </summary>
    public override Result<UnofficialUserInfo, UnofficialApiError> ExtractUserInfoFromPageContent(string html, bool throwOnError)
    {
        var script = new HtmlParser().ParseDocument(html).QuerySelector("script#__UNIVERSAL_DATA_FOR_REHYDRATION__")?.TextContent;
        if (string.IsNullOrWhiteSpace(script))
        {
            return (UnofficialUserInfo?)null;
        }

        AppContextUserDto? user;
        try
        {
            user = JsonNode.Parse(script)?["__DEFAULT_SCOPE__"]?["webapp.app-context"]?["user"]?.Deserialize<AppContextUserDto>(SerializerOptions);
        }
        catch (JsonException e) when (!throwOnError)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.InvalidContent, e.Message);
        }

        if (user is null || !long.TryParse(user.uid, out var userId))
        {
            return (UnofficialUserInfo?)null;
        }

        return new UnofficialUserInfo
        {
            Id = userId,
            SecureId = user.secUid,
            Username = user.uniqueId,
            Name = user.nickName,
            AvatarUrl = user.avatarUri?.FirstOrDefault(),
            Bio = user.signature,
            Region = user.region
        };
    }

    /// <summary>
    /// The account's user by its cookie (the passport account info); a missing or signed-out cookie gives
    /// AccountCookieInvalid.
    /// </summary>
    public override async Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(CancellationToken cancellationToken = default)
    {
        if (Cookie is null)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.AccountCookieInvalid);
        }

        using var httpClient = CreateHttpClient(true);
        var reply = await httpClient.GetFromJsonAsync<AccountInfoResult>($"{TikTokOrigin}/passport/web/account/info/", SerializerOptions, cancellationToken)
            .ConfigureAwait(false);
        if (reply?.message != "success" || !long.TryParse(reply.data?.user_id_str, out var userId))
        {
            return new UnofficialApiError(UnofficialApiErrorCode.AccountCookieInvalid, reply?.data?.description);
        }

        return new UnofficialUserInfo
        {
            Id = userId,
            SecureId = reply.data.sec_user_id,
            Username = reply.data.username,
            Name = reply.data.screen_name,
            AvatarUrl = reply.data.avatar_url
        };
    }

    /// <summary>
    /// A user by username or secure id (the user detail API, with the cookie when there is one); a user TikTok
    /// doesn't know gives Ok(null).
    /// </summary>
    public override async Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(UnofficialUserIdentifier identifier, CancellationToken cancellationToken = default)
    {
        using var httpClient = CreateHttpClient(true);
        using var response = await httpClient.GetAsync(
            $"{TikTokOrigin}/api/user/detail/?uniqueId={Uri.EscapeDataString(identifier.Username ?? "")}&secUid={Uri.EscapeDataString(identifier.SecureId ?? "")}",
            cancellationToken).ConfigureAwait(false);
        if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.OperationRateLimit);
        }

        response.EnsureSuccessStatusCode();
        var reply = await response.Content.ReadFromJsonAsync<UserDetailResult>(SerializerOptions, cancellationToken).ConfigureAwait(false);
        var user = reply?.userInfo?.user;
        if (reply?.statusCode != 0 || user is null || !long.TryParse(user.Id, out var userId))
        {
            return (UnofficialUserInfo?)null;
        }

        var stats = reply.userInfo!.stats;
        return new UnofficialUserInfo
        {
            Id = userId,
            SecureId = user.SecUid,
            AvatarUrl = user.AvatarThumb,
            Username = user.UniqueId,
            Name = user.NickName,
            Bio = user.Signature,
            IsPrivate = user.PrivateAccount,
            IsVerified = user.Verified,
            IsSeller = user.TtSeller,
            LikeCount = stats?.HeartCount,
            PostCount = stats?.VideoCount,
            FriendCount = stats?.FriendCount,
            FollowingCount = stats?.FollowingCount,
            FollowerCount = stats?.FollowerCount
        };
    }

    private class AppContextUserDto
    {
        public string? uid { get; set; }
        public string? secUid { get; set; }
        public string? uniqueId { get; set; }
        public string? nickName { get; set; }
        public string[]? avatarUri { get; set; }
        public string? signature { get; set; }
        public string? region { get; set; }
    }

    private class AccountInfoResult
    {
        public string? message { get; set; }
        public AccountInfoDto? data { get; set; }
    }

    private class AccountInfoDto
    {
        public string? user_id_str { get; set; }
        public string? sec_user_id { get; set; }
        public string? username { get; set; }
        public string? screen_name { get; set; }
        public string? avatar_url { get; set; }
        public string? description { get; set; }
    }

    private class UserDetailResult
    {
        public int statusCode { get; set; }
        public UserListItem? userInfo { get; set; }
    }
}
