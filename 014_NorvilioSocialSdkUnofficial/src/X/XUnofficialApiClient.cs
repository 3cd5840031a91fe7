using System.Globalization;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using AngleSharp.Html.Parser;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial.X;

internal class XUnofficialApiClient(IHttpClientFactory httpClientFactory) : UnofficialApiClient(httpClientFactory)
{
    private const string Authorization = "YOUR_X_BEARER_TOKEN";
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
