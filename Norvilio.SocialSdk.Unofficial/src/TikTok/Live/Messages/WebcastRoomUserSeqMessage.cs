/*
 * Room audience statistics: a total, a display string, a popularity value, a total user count and
 * an anonymous count. Tags 1, 2 and 5 are not mapped.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;


    [ProtoContract]
    internal class WebcastRoomUserSeqMessage
    {
        [ProtoMember(3)]
        public long Total { get; set; }
        [ProtoMember(4)]
        public string PopStr { get; set; }
        /// <summary>
        /// 访问量
        /// </summary>
        [ProtoMember(6)]
        public long Popularity { get; set; }
        [ProtoMember(7)]
        public long TotalUser { get; set; }
        /// <summary>
        /// Anonymous is a long under tag 8 and is kept apart from TotalUser.
        /// </summary>
        [ProtoMember(8)]
        public long Anonymous { get; set; }
    }
}
