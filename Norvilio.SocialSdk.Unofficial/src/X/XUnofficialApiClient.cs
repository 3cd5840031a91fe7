using System.Globalization;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using AngleSharp.Html.Parser;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial.X;

internal class XUnofficialApiClient(IHttpClientFactory httpClientFactory) : UnofficialApiClient(httpClientFactory)
{
    private const string Authorization = "YOUR_X_BEARER_TOKEN";
    // X's web client names its GraphQL queries by ids of its build; like the token, not in the code.
    private const string UserByScreenNameQueryId = "YOUR_X_USER_BY_SCREEN_NAME_QUERY_ID";
    private string? _csrf;

    protected override HttpClient CreateHttpClient(bool useCookie)
    {
        var httpClient = base.CreateHttpClient(useCookie);
        httpClient.DefaultRequestHeaders.Add("Host", "www.x.com");
        httpClient.DefaultRequestHeaders.Add("Origin", "https://www.x.com");
        return httpClient;
    }

    /// <summary>
    /// Reads the CSRF token from the "ct0" cookie and caches it in _csrf. A null Cookie is reported
    /// before the cache is checked. _csrf is only ever set here, so a later change to Cookie keeps
    /// the first token found.
    /// </summary>
    private Result<string, UnofficialApiError> GetCsrfTokenFromCookie()
    {
        if (Cookie is null)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.AccountCookieInvalid, null);
        }

        if (_csrf is not null)
        {
            return _csrf;
        }

        if (!WebUtils.TryGerCookieValue(Cookie, "ct0", out var csrf))
        {
            return new UnofficialApiError(UnofficialApiErrorCode.AccountCookieInvalid, "无法获取参数 csrftoken");
        }

        return _csrf = csrf;
    }

    public override Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(UnofficialUserIdentifier identifier, CancellationToken cancellationToken = default)
    {
        // Only the username is used, so an identifier that carries just an Id throws
        // ArgumentException.
        ArgumentException.ThrowIfNullOrWhiteSpace(identifier.Username, nameof(identifier.Username));
        return GetUserInfoAsync(identifier.Username, cancellationToken);
    }

    /// <summary>
    /// X's web API query UserByScreenName, sent with the account's cookie and its CSRF token. A
    /// rejected cookie or CSRF token gives AccountCookieInvalid, a 429 OperationRateLimit, an
    /// unknown user Ok(null).
    /// </summary>
    private async Task<Result<UnofficialUserInfo, UnofficialApiError>> GetUserInfoAsync(string username, CancellationToken cancellationToken)
    {
        var csrf = GetCsrfTokenFromCookie();
        if (!csrf.IsOk)
        {
            return csrf.Error;
        }

        using var httpClient = CreateHttpClient(true);
        using var request = new HttpRequestMessage(HttpMethod.Get,
            $"https://www.x.com/i/api/graphql/{UserByScreenNameQueryId}/UserByScreenName?variables={Uri.EscapeDataString(JsonSerializer.Serialize(new { screen_name = username }))}");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Authorization);
        request.Headers.Add("x-csrf-token", csrf.Value);
        using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        if (response.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.AccountCookieInvalid);
        }

        if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
        {
            return new UnofficialApiError(UnofficialApiErrorCode.OperationRateLimit);
        }

        response.EnsureSuccessStatusCode();
        var user = (await response.Content.ReadFromJsonAsync<UserByScreenNameResult>(SerializerOptions, cancellationToken).ConfigureAwait(false))
            ?.data?.user?.result;
        if (user is null || !long.TryParse(user.rest_id, out var userId))
        {
            return (UnofficialUserInfo?)null;
        }

        return new UnofficialUserInfo
        {
            Id = userId,
            Name = user.core?.name ?? user.legacy?.name,
            Username = user.core?.screen_name ?? user.legacy?.screen_name,
            AvatarUrl = user.avatar?.image_url ?? user.legacy?.profile_image_url_https,
            Bio = user.legacy?.description,
            BioLink = user.legacy?.url,
            Address = user.location?.location ?? user.legacy?.location,
            IsVerified = user.is_blue_verified ?? user.legacy?.verified,
            PostCount = user.legacy?.statuses_count,
            FollowerCount = user.legacy?.followers_count,
            FollowingCount = user.legacy?.friends_count,
            CanMessage = user.dm_permissions?.can_dm ?? user.legacy?.can_dm,
            JoinedAt = ParseUnixTimeSeconds(user.legacy?.created_at)
        };
    }

    /// <summary>
    /// Tries X's "ddd MMM dd HH:mm:ss zzz yyyy" form first. en-US makes day and month names parse
    /// the same under any current culture. If that fails, general parsing in the current culture is
    /// tried. Null or unparseable input gives null.
    /// </summary>
    private static long? ParseUnixTimeSeconds(string? datetime)
    {
        if (datetime is not null)
        {
            if (DateTimeOffset.TryParseExact(datetime, "ddd MMM dd HH:mm:ss zzz yyyy", new CultureInfo("en-US"), DateTimeStyles.None, out var createdAt) ||
                DateTimeOffset.TryParse(datetime, out createdAt))
            {
                return createdAt.ToUnixTimeSeconds();
            }
        }

        return null;
    }

    public override Result<UnofficialUserInfo, UnofficialApiError> ExtractUserInfoFromPageContent(string html, bool isProfilePage)
    {
        var userInfo = ExtractUserInfo(html);
        return userInfo;
    }
    
    /// <summary>
    /// Returns null when the html is blank, no initial state script is found, the state has no
    /// users map, or the first user has no numeric id_str.
    /// </summary>
    private static UnofficialUserInfo? ExtractUserInfo(string? html)
    {
        if (string.IsNullOrWhiteSpace(html))
        {
            return null;
        }

        var json = GetInitialStateJson(html);
        if (json is null)
        {
            return null;
        }

        var users = JsonSerializer.Deserialize<JsonNode>(json, SerializerOptions)?["entities"]?["users"]?["entities"]?.AsObject();
        if (users is null)
        {
            return null;
        }

        // Takes the first entry of the users map, so with several users the result follows their
        // order in the JSON.
        var user = users.FirstOrDefault().Value;
        if (user is null)
        {
            return null;
        }

        var profileInfo = user.Deserialize<ProfileInfoDto>(SerializerOptions);
        if (profileInfo is null)
        {
            return null;
        }

        // The id must parse as a long; a missing or non-numeric id_str discards the whole profile.
        if (!long.TryParse(profileInfo.id_str, out var userId))
        {
            return null;
        }

        return new UnofficialUserInfo
        {
            Id = userId,
            Name = profileInfo.name,
            Username = profileInfo.screen_name,
            AvatarUrl = profileInfo.profile_image_url_https
        };
    }

    /// <summary>
    /// Finds the nonce-bearing script that assigns window.__INITIAL_STATE__ and cuts out the text
    /// before window.__META_DATA__. For example,
    /// "window.__INITIAL_STATE__={...};window.__META_DATA__=..." yields "{...}" once spaces and ';'
    /// are trimmed.
    /// </summary>
    private static string? GetInitialStateJson(string html)
    {
        var parser = new HtmlParser();
        var document = parser.ParseDocument(html);
        var scripts = document.QuerySelectorAll("script[type='text/javascript'][nonce]");
        foreach (var script in scripts)
        {
            var scriptInfo = script.InnerHtml;
            if (scriptInfo.StartsWith("window.__INITIAL_STATE__="))
            {
                scriptInfo = scriptInfo["window.__INITIAL_STATE__=".Length..];
                var index = scriptInfo.IndexOf("window.__META_DATA__");
                // A marker at position 0 leaves no state text, so only index > 0 is accepted.
                if (index > 0)
                {
                    scriptInfo = scriptInfo[..index]
                        .Trim([' ', ';']);
                    if (scriptInfo.StartsWith('{') && scriptInfo.EndsWith('}'))
                    {
                        return scriptInfo;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// These are public fields, and System.Text.Json fills fields only when the options include
    /// them. Field names mirror the snake_case JSON keys.
    /// </summary>
    private class ProfileInfoDto
    {
        public string? name;
        public string? screen_name; // username
        public string? id_str; // userId
        public string? created_at;
        public string? profile_image_url_https; // avatar
    }

    /// <summary>
    /// Mirrors the nesting data.user.result of a user-by-screen-name response.
    /// </summary>
    private class UserByScreenNameResult
    {
        public UserByScreenNameData? data;
    }

    private class UserByScreenNameData
    {
        public UserByScreenNameDataResult? user;
    }

    private class UserByScreenNameDataResult
    {
        public UserInfoDto? result;
    }

    private class UserInfoDto
    {
        public string? rest_id;
        public bool? is_blue_verified;
        public UserLegacyDto? legacy;
        public UserAvatarDto? avatar;
        public UserDmPermissions? dm_permissions;
        public UserLocationDto? location;
        public UserCoreDto? core;
    }

    private class UserAvatarDto
    {
        public string? image_url;
    }

    private class UserLocationDto
    {
        public string? location;
    }

    private class UserDmPermissions
    {
        public bool can_dm;
    }

    private class UserCoreDto
    {
        public string? name;
        public string? screen_name;
    }

    private class UserLegacyDto
    {
        public string? name;
        public string? screen_name;
        public string? url;
        public bool? following;
        public bool? followed_by;
        public int? favourites_count;
        public int? followers_count;
        public int? friends_count;
        public int? listed_count;
        public string? location;
        public int? media_count;
        public int? statuses_count;
        public bool? verified;
        public string? profile_image_url_https;
        public string? created_at;
        public bool? can_dm;
        public string? description;
    }
}
