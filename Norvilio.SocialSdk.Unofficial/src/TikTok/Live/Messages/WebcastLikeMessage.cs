/*
 * Like event: the count for this event, a running total, a color value, the liking user and an
 * optional icon string.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    [ProtoContract]
    internal class WebcastLikeMessage
    {
        [ProtoMember(2)]
        public long Count { get; set; }
        [ProtoMember(3)]
        public long Total { get; set; }

        [ProtoMember(4)]
        public long Color { get; set; }
        [ProtoMember(5)]
        public WebcastUser User { get; set; }
        /// <summary>
        /// Icon is nullable and stays null when tag 6 is absent.
        /// </summary>
        [ProtoMember(6)]
        public string? Icon { get; set; }

    }
}
