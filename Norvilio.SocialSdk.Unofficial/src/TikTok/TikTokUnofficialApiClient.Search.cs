/*
 * Searches TikTok by keyword through a `BrowserSimulator` and streams the results page by page as
 * an async sequence. `SearchAsync` rents a simulator, hands it with the search term to
 * `SearchGeneralAsync`, and gives it back through `ReturnBrowser` when enumeration ends. Each loop
 * turn fetches the general full-search endpoint through the simulator's window fetch and
 * deserializes the JSON into the nested result classes declared here. It then maps post entries
 * and their authors into `UnofficialSearchResultItem` values and yields one `CursorResult` per
 * non-empty page. One query parameter object carries the paging state between turns: its cursor
 * and offset move to each response's cursor, and its `search_id` is fixed from the first
 * impression id returned.
 */
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Lantern.AsService;
using Welrevel.Extensions.Http;
using Welrevel.Results;

namespace Norvilio.SocialSdk.Unofficial.TikTok;

internal partial class TikTokUnofficialApiClient
{
    #region Parameters

    /// <summary>
    /// Query values for a post search, with defaults filled in; every value is a string, so counts
    /// and flags are held as their text form, such as "30" and "0".
    /// </summary>
    internal class SearchPostQueryParameter : BaseQueryParameter
    {
        /// <summary>
        /// 关键词
        /// </summary>
        public string keyword { get; set; }

        public string from_page { get; set; } = "search";

        public string web_search_code { get; set; } = """{"tiktok":{"client_params_x":{"search_engine":{"ies_mt_user_live_video_card_use_libra":1,"mt_search_general_user_live_card":1}},"search_server":{}}}""";

        public string count { get; set; } = "30";

        public string cursor { get; set; } = "0";

        public string realtime { get; set; } = "0";

        public string is_filter_search { get; set; } = "0";

        public string search_source { get; set; } = "normal_search";

        public string offset { get; set; } = "0";

        public string cookie_enabled { get; set; } = "true";

        public string web_search_sync_code { get; set; } = "397576";

        public string user_is_login { get; set; } = "false";

        public string channel { get; set; } = "tiktok_web";

        public string item_list_id { get; set; } = "";
    }

    /// <summary>
    /// Query values shared by both search loops below; the members without defaults stay null
    /// unless `CreateDefaultParameter` or the caller sets them, and each loop assigns `cursor`,
    /// `offset`, `count`, `cookie_enabled`, `user_is_login` and `keyword` before the first request.
    /// </summary>
    internal class SearchUserQueryParameter : BaseQueryParameter
    {
        public string cursor { get; set; }

        public string offset { get; set; }

        public string count { get; set; }

        public string cookie_enabled { get; set; }

        public string is_filter_search { get; set; }

        /// <summary>
        /// Left unset for the first request and then filled once, by `??=`, from the first response
        /// that carries `log_pb.impr_id`; later pages send that same value.
        /// </summary>
        public string search_id { get; set; }

        public string browser_language { get; set; }

        public string user_is_login { get; set; }

        public string keyword { get; set; }

        public string tab_name { get; set; } = "user";

        public string last_search_keyword { get; set; } = "";

        public string web_search_code { get; set; } = """{"tiktok":{"client_params_x":{"search_engine":{"ies_mt_user_live_video_card_use_libra":1,"mt_search_general_user_live_card":1},"search_server":{}},"search_type":"user"}}""";
    }

    #endregion

    #region Results

    /// <summary>
    /// Response shape read by `SearchPostAsync`; unlike `SearchGeneralResult` it can hold both post
    /// entries in `data` and user entries in `user_list`, and either list may be absent.
    /// </summary>
    internal class SearchPostResult
    {
        public long time_cost { get; set; }

        public string input_keyword { get; set; }

        public int has_more { get; set; }

        /// <summary>
        /// A double here, so `ToString()` of a whole value like 20.0 gives "20", which is the text
        /// compared against and copied into the query cursor.
        /// </summary>
        public double? cursor { get; set; }

        public string search_id { get; set; }

        public int cost { get; set; }

        public int illegal_behavior { get; set; }

        public int illegal_crawlers { get; set; }

        public int resource_status_code { get; set; }

        public string keyword_type { get; set; }

        public int status_code { get; set; }

        public string cursor_search_id { get; set; }

        public int search_redir { get; set; }

        public int scene { get; set; }

        public int search_log_start_time {get;set;}

        public string search_video_card_type {get;set;}

        public List<SearchGeneralItem> data { get; set; } //视频

        public List<SearchUserResult>? user_list { get; set; } //用户

        public SearchLogPb? log_pb { get; set; }
    }

    /// <summary>
    /// One user entry from `user_list`; only `user_info` and `user_stat_info` are read when
    /// building results.
    /// </summary>
    public class SearchUserResult
    {
        public SearchUserInfo? user_info { get; set; }

        public SearchUserStatInfo? user_stat_info { get; set; }

        public int recommend_type { get; set; }

        public long relation_cnt { get; set; }

        public string recommend_reason { get; set; }

        public string algorithm_version { get; set; }

        /// <summary>
        /// 横向视频
        /// </summary>
        public List<SearchUserItem2> item_list { get; set; }

        /// <summary>
        /// 竖向视频
        /// </summary>
        public List<SearchUserItem> user_item_list { get; set; }

        public string relation_count_info { get; set; }

        public string disable_url { get; set; }

        public List<SearchUserUserTag> user_tag_list { get; set; }

        public string user_card_info { get; set; }
    }

    public class SearchUserInfo
    {
        public string id { get; set; }

        /// <summary>
        /// Parsed as a long to become the user's id; an entry whose uid is missing or not numeric
        /// is skipped.
        /// </summary>
        public string uid { get; set; }

        public string sec_uid { get; set; }

        public string nickname { get; set; }

        public string avatar_thumb_img_url { get; set; }

        public string avatar_larger_img_url { get; set; }

        public string unique_id { get; set; }

        public int verification_type { get; set; }

        public bool live_stage { get; set; }

        public string custom_verify { get; set; }

        public string enterprise_verify_reason { get; set; }

        public int tab_setting { get; set; }

        public string share_qrcode_uri { get; set; }

        public int room_id { get; set; }

        public string bind_phone { get; set; }

        public string mplatform_followers_count { get; set; }

        public string signature { get; set; }

        public int card_type { get; set; }

        public bool watch_status { get; set; }
    }

    /// <summary>
    /// Counts copied into the result user: `total_favorited` becomes `LikeCount`, and the other two
    /// map to the following and follower counts.
    /// </summary>
    public class SearchUserStatInfo
    {
        public int following_count { get; set; }
        public int follower_count { get; set; }
        public int total_favorited { get; set; }
    }

    public class LinkedInfo
    {
        public string name { get; set; }

        public int link_id { get; set; }

        public string url { get; set; }

        public object cover { get; set; }
    }

    /// <summary>
    /// Wraps a post shown on a user card together with the owning user's id, which may be absent.
    /// </summary>
    public class SearchUserItem
    {
        public SearchPostItemDataDto? item_info { get; set; }

        public long? user_id { get; set; }
    }

    public class SearchUserItem2
    {
        public string disable_reason { get; set; }

        public SearchPostItemDataDto? item_info { get; set; }

        public string diversion_channel { get; set; }

        public string entity_key { get; set; }

        public string unsupported_log_param { get; set; }

        public long? user_id { get; set; }

        public string content { get; set; }

        public int type { get; set; }
    }

    public class SearchUserUserTag
    {
        public int user_label_type { get; set; }

        public string icon_url { get; set; }

        public string name { get; set; }

        public string content { get; set; }
    }

    /// <summary>
    /// 搜索--动态(Post)
    /// </summary>
    public class SearchGeneralResult
    {
        /// <summary>
        /// Only 0 and 203 let the search loop continue; any other value ends the sequence without
        /// yielding an error.
        /// </summary>
        public int status_code { get; set; }

        public string status_msg { get; set; }

        public int has_more { get; set; }

        /// <summary>
        /// Null here, or a value equal to the cursor just sent, stops paging even when `has_more`
        /// is 1.
        /// </summary>
        public long? cursor { get; set; }

        public string global_doodle_config { get; set; }

        /// <summary>
        /// Mixed entries; only those whose `type` is 1 and whose `item` is present become results.
        /// </summary>
        public List<SearchGeneralItem> data { get; set; }

        public SearchLogPb log_pb { get; set; }
    }

    /// <summary>
    /// 关键词搜索的结果项
    /// </summary>
    public class SearchGeneralItem
    {
        public int type { get; set; }

        /// <summary>
        /// 帖子数据
        /// </summary>
        public PostListItemDto? item { get; set; }

        public string ad_info { get; set; }

        public string landing_area { get; set; }

        public string[] extra { get; set; }
    }

    public class SearchLogPb
    {
        /// <summary>
        /// Copied into the query's `search_id` after the first page so later pages reuse it.
        /// </summary>
        public string impr_id { get; set; }

        public string search_result_id { get; set; }
    }

    #endregion

    #region Implementation of IUserSearcher

    /// <summary>
    /// Pages through the general search endpoint and yields only post entries, each paired with its
    /// author. An empty or whitespace response yields a single `OperationRateLimit` error and ends
    /// the sequence. A null body, a status other than 0 or 203, or a missing data list ends it
    /// silently. A `JsonException` from malformed JSON propagates to the consumer.
    /// </summary>
    private static async IAsyncEnumerable<Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError>>
        SearchGeneralAsync(BrowserSimulator simulator, string keyword,
            [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var queryParameter = CreateDefaultParameter<SearchUserQueryParameter>();
        queryParameter.cursor = "0";
        queryParameter.offset = "0";
        queryParameter.count = "20";
        queryParameter.cookie_enabled = "true";
        queryParameter.user_is_login = "false";
        // A null keyword throws here before any request is made; surrounding spaces are trimmed,
        // so "  cats " is sent as the escaped form of "cats".
        queryParameter.keyword = Uri.EscapeDataString(keyword.Trim());

        // Cancellation is checked once per page here, and the token is also handed to the fetch,
        // so a cancel can end the loop either between pages or during a request.
        while (!cancellationToken.IsCancellationRequested)
        {
            // The URI is rebuilt on every turn because `cursor`, `offset` and `search_id` on
            // `queryParameter` change after each page.
            Uri uri = new($"https://www.tiktok.com/api/search/general/full/?{queryParameter.ToQueryString(true)}");

            Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError> result;
            var response = await simulator.CallWindowFetchAsync(uri, cancellationToken)
                .ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(response))
            {
                result = new UnofficialApiError(UnofficialApiErrorCode.OperationRateLimit);
                yield return result;
                yield break;
            }

            // Throws on malformed JSON instead of yielding an error result.
            var p = JsonSerializer.Deserialize<SearchGeneralResult>(response, SerializerOptions);

            if (p is null)
                yield break;

            if (p.status_code != 0 && p.status_code != 203)
                yield break;

            if (p.data is null)
                yield break;

            List<UnofficialSearchResultItem> items = [];
            foreach (var item in p.data)
            {
                var isPost = item.type == 1; // 1代表文章
                var postItem = item.item; // 文章项

                if (!isPost || postItem == null)
                    continue;

                // `UnofficialUserInfo.Id` is a long, so an entry with no author, or with an author
                // Id such as "abc" that does not parse, is dropped rather than failing the whole
                // page.
                if (postItem.author == null || !long.TryParse(postItem.author.Id, out var userId))
                    continue;

                // Author stats and post stats are optional, so their counts come through as null
                // when absent, and the cover prefers the dynamic cover over the still one.
                items.Add(new UnofficialSearchResultItem
                {
                    User = new UnofficialUserInfo
                    {
                        Id = userId,
                        SecureId = postItem.author.SecUid,
                        AvatarUrl = postItem.author.AvatarThumb,
                        Username = postItem.author.UniqueId,
                        Name = postItem.author.NickName,
                        Bio = postItem.author.Signature,
                        IsPrivate = postItem.author.PrivateAccount,
                        IsVerified = postItem.author.Verified,
                        IsSeller = postItem.author.TtSeller,
                        LikeCount = postItem.authorStats?.HeartCount,
                        PostCount = postItem.authorStats?.VideoCount,
                        FriendCount = postItem.authorStats?.FriendCount,
                        FollowingCount = postItem.authorStats?.FollowingCount,
                        FollowerCount = postItem.authorStats?.FollowerCount
                    },
                    Post = new UnofficialPostInfo
                    {
                        Id = postItem.id.ToString(),
                        LikeCount = postItem.stats?.DiggCount,
                        CommentCount = postItem.stats?.CommentCount,
                        ViewCount = postItem.stats?.PlayCount,
                        Cover = postItem.video?.dynamicCover ?? postItem.video?.cover,
                        Title = postItem.desc,
                        CreatedAt = postItem.createTime
                    }
                });
            }

            // A page where every entry was skipped yields nothing, but paging still goes on while
            // has_more is 1 and the cursor advances.
            if (items.Count > 0)
            {
                // The second argument is true only when the server says more pages exist and
                // supplied a cursor, which matches the condition under which the loop goes on
                // below.
                result = new CursorResult<UnofficialSearchResultItem>(items,
                    p.has_more == 1 && p.cursor != null);
                yield return result;
            }

            // Stops when the server reports no more pages, gives no cursor, or echoes the cursor
            // just sent. For example, sending "20" and getting back cursor 20 again would refetch
            // the same page forever, so the loop ends.
            if (p.has_more != 1 || p.cursor is null || p.cursor.ToString() == queryParameter.cursor)
                yield break;

            // Both `cursor` and `offset` move to the response cursor, so a reply with cursor 20
            // makes the next request send cursor=20 and offset=20.
            queryParameter.cursor = p.cursor.ToString()!;
            queryParameter.offset = p.cursor.ToString()!;
            // `??=` keeps the first search id for the whole session; later `impr_id` values are
            // ignored.
            queryParameter.search_id ??= p.log_pb?.impr_id;
        }
    }

    /// <summary>
    /// 搜索热帖
    /// </summary>
    /// <param name="simulator"></param>
    /// <param name="keyword"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    private static async IAsyncEnumerable<Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError>>
        SearchPostAsync(BrowserSimulator simulator, string keyword,
            [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Same paging and stop rules as `SearchGeneralAsync`, but it reads `SearchPostResult`, so
        // one page can yield up to two results: first the posts from `data`, then the users from
        // `user_list`. Both carry the same more-pages flag, and either is skipped when it ends up
        // empty.
        var queryParameter = CreateDefaultParameter<SearchUserQueryParameter>();
        queryParameter.cursor = "0";
        queryParameter.offset = "0";
        queryParameter.count = "20";
        queryParameter.cookie_enabled = "true";
        queryParameter.user_is_login = "false";
        queryParameter.keyword = Uri.EscapeDataString(keyword.Trim());

        while (!cancellationToken.IsCancellationRequested)
        {
            Uri uri = new($"https://www.tiktok.com/api/search/general/full/?{queryParameter.ToQueryString(true)}");

            Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError> result;
            var response = await simulator.CallWindowFetchAsync(uri, cancellationToken)
                .ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(response))
            {
                result = new UnofficialApiError(UnofficialApiErrorCode.OperationRateLimit);
                yield return result;
                yield break;
            }

            // The cursor in this shape is a double, so the `ToString()` comparison and assignment
            // below rely on whole-number cursors formatting without a decimal part.
            var p = JsonSerializer.Deserialize<SearchPostResult>(response, SerializerOptions);

            if (p is null)
                yield break;

            if (p.status_code != 0 && p.status_code != 203)
                yield break;

            // A missing `data` list does not end the loop here, because the same page may still
            // hold users.
            if (p.data is not null)
            {
                List<UnofficialSearchResultItem> items = [];
                foreach (var item in p.data)
                {
                    var isPost = item.type == 1; // 1代表文章
                    var postItem = item.item; // 文章项

                    if (!isPost || postItem == null)
                        continue;

                    if (postItem.author == null || !long.TryParse(postItem.author.Id, out var userId))
                        continue;

                    items.Add(new UnofficialSearchResultItem
                    {
                        User = new UnofficialUserInfo
                        {
                            Id = userId,
                            SecureId = postItem.author.SecUid,
                            AvatarUrl = postItem.author.AvatarThumb,
                            Username = postItem.author.UniqueId,
                            Name = postItem.author.NickName,
                            Bio = postItem.author.Signature,
                            IsPrivate = postItem.author.PrivateAccount,
                            IsVerified = postItem.author.Verified,
                            IsSeller = postItem.author.TtSeller,
                            LikeCount = postItem.authorStats?.HeartCount,
                            PostCount = postItem.authorStats?.VideoCount,
                            FriendCount = postItem.authorStats?.FriendCount,
                            FollowingCount = postItem.authorStats?.FollowingCount,
                            FollowerCount = postItem.authorStats?.FollowerCount
                        },
                        Post = new UnofficialPostInfo
                        {
                            Id = postItem.id.ToString(),
                            LikeCount = postItem.stats?.DiggCount,
                            CommentCount = postItem.stats?.CommentCount,
                            ViewCount = postItem.stats?.PlayCount,
                            Cover = postItem.video?.dynamicCover ?? postItem.video?.cover,
                            Title = postItem.desc,
                            CreatedAt = postItem.createTime
                        }
                    });
                }

                if (items.Count > 0)
                {
                    result = new CursorResult<UnofficialSearchResultItem>(items,
                        p.has_more == 1 && p.cursor != null);
                    yield return result;
                }
            }

            // User-only results: `Post` is null and `FriendCount` is fixed at 0, since the user
            // entry carries no friend count.
            if (p.user_list is not null)
            {
                List<UnofficialSearchResultItem> items = [];
                foreach (var item in p.user_list)
                {
                    if (item.user_info == null)
                        continue;

                    // Entries whose `uid` is null or not numeric are dropped, just as posts are
                    // dropped for an unparseable author id.
                    if (!long.TryParse(item.user_info.uid, out var userId))
                        continue;

                    items.Add(new UnofficialSearchResultItem
                    {
                        User = new UnofficialUserInfo
                        {
                            Id = userId,
                            SecureId = item.user_info.sec_uid,
                            AvatarUrl = item.user_info.avatar_thumb_img_url,
                            Username = item.user_info.unique_id,
                            Name = item.user_info.nickname,
                            Bio = item.user_info.signature,
                            LikeCount = item.user_stat_info?.total_favorited,
                            FriendCount = 0,
                            FollowingCount = item.user_stat_info?.following_count,
                            FollowerCount = item.user_stat_info?.follower_count
                        },
                        Post = null
                    });
                }

                if (items.Count > 0)
                {
                    result = new CursorResult<UnofficialSearchResultItem>(items,
                        p.has_more == 1 && p.cursor != null);
                    yield return result;
                }
            }

            // This check runs after both lists are handled, so a page whose posts and users were
            // all skipped still advances the cursor when more pages remain.
            if (p.has_more != 1 || p.cursor is null || p.cursor.ToString() == queryParameter.cursor)
                yield break;

            queryParameter.cursor = p.cursor.ToString()!;
            queryParameter.offset = p.cursor.ToString()!;
            queryParameter.search_id ??= p.log_pb?.impr_id;
        }
    }

    #endregion

    #region Implementation of IUnofficialApiSearcher

    /// <summary>
    /// Public entry point: rents a browser, streams the general search for `options.SearchTerm`,
    /// and gives the browser back when enumeration stops. If the rental fails, one error is yielded
    /// and nothing is searched.
    /// </summary>
    public async IAsyncEnumerable<Result<CursorResult<UnofficialSearchResultItem>, UnofficialApiError>> SearchAsync(
        UnofficialApiSearchOptions options, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The rental sits outside the try block, so a failed rental never reaches `ReturnBrowser`,
        // and no browser is given back that was never obtained.
        var rent = await RentBrowserAsync(cancellationToken);
        if (!rent.IsOk)
        {
            yield return rent.Error;
            yield break;
        }

        var simulator = rent.Value;
        var keyword = options.SearchTerm;
        try
        {
            // Results are passed through one by one as they arrive, so the consumer can stop after
            // any page without further requests being made.
            await foreach (var info in SearchGeneralAsync(simulator, keyword, cancellationToken)
                               .ConfigureAwait(false))
            {
                yield return info;
            }
        }
        finally
        {
            // Runs when the loop finishes and also when the consumer stops early or disposes the
            // enumerator, because `await foreach` disposal runs this finally block; the simulator
            // is handed back in every one of those cases.
            ReturnBrowser(simulator);
        }
    }

    #endregion
}
