/*
 * Emote chat event that pairs the sending user with the emotes sent. EmoteList has no initializer,
 * so it stays null when no tag-3 entries arrive.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract]
    internal class WebcastEmoteChatMessage
    {
        [ProtoMember(2)]
        public WebcastUser User { get; set; }
        [ProtoMember(3)]
        public List<WebcastEmote> EmoteList { get; set; }
    }
}
