/*
 * One emote entry: its id, an optional image and an optional uuid. Tag 3 is not mapped.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    [ProtoContract]
    internal class WebcastEmote
    {
        [ProtoMember(1)]
        public string EmoteId { get; set; }
        [ProtoMember(2)]
        public Image? Image { get; set; }
        [ProtoMember(4)]
        public string? Uuid { get; set; }
    }
}
