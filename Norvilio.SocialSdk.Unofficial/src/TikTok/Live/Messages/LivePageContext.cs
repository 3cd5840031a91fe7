/*
 * Describes a nested page-data shape reached through LiveRoomMobile, then userInfo, then user,
 * whose innermost record holds a streamer's ids, names, room id, status, secret flag and avatar.
 * It uses public fields rather than properties and carries no protobuf attributes.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using System.Buffers.Text;

    internal class LivePageContext
    {
        public LivePageRoomInfo LiveRoomMobile;
    }
    internal class LivePageRoomInfo
    {
        public LivePageRoomUserInfo userInfo;
    }
    /// <summary>
    /// 直播间页面用户信息
    /// </summary>
    internal class LivePageRoomUserInfo
    {
        public LivePageRoomUserDetail user;
    }
    /// <summary>
    /// 直播间用户信息详情
    /// <code>
    /// 已知状态码: 4 未开播, 2 直播中
    /// </code>
    /// </summary>
    internal class LivePageRoomUserDetail{
        public string id;
        public string uniqueId;
        public string nickname;
        /// <summary>
        /// roomId is a string here, while TikTokLiveRoomInfo.RoomId is a long, so moving the value
        /// across needs a conversion.
        /// </summary>
        public string roomId;
        public int status;
        public bool secret;
        public string avatarThumb;
    }
}
