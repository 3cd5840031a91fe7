/*
 * Snapshot of a live room and its owner as returned by GetRoomInfoAsync: ids, names, avatar,
 * audience counts, follower counts and an update time.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live
{
    internal class TikTokLiveRoomInfo
    {
        public required string UserName { get; set; }
        /// <summary>
        /// ConnectAsync passes RoomId both to the connection fetch and to InternalLiveClient.
        /// </summary>
        public long RoomId { get; set; }
        public long UserId { get; set; }

        public string? NickName { get; set; }
        public string? Avatar { get; set; }

        /// <summary>
        /// TotalUserCount and CurrentUserCount are plain ints that default to 0 when not set.
        /// </summary>
        public int TotalUserCount { get; set; }
        public int CurrentUserCount { get; set; }

        /// <summary>
        /// 上一次更新毫秒级Unix时间戳
        /// </summary>
        public required long LastUpdated { get; set; }
        public int FollowerCount { get; set; }
        public int FollowingCount { get; set; }
    }
}
