/*
 * A decoded chat comment: the sending user, the text, optional styling images, an input type, a
 * language and a flag status.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    [ProtoContract]
    internal class WebcastChatMessage
    {
        [ProtoMember(2)]
        public WebcastUser User { get; set; }
        [ProtoMember(3)]
        public string Content { get; set; }
        [ProtoMember(4)]
        public bool VisibleToSender { get; set; }
        /// <summary>
        /// BackgroundImage, BackgroundImageV2 and GiftImage are separate optional records under
        /// tags 5, 7 and 10, and each stays null when its tag is absent.
        /// </summary>
        [ProtoMember(5)]
        public Image? BackgroundImage { get; set; }
        [ProtoMember(6)]
        public string FullScreenTextColor { get; set; }
        [ProtoMember(7)]
        public Image? BackgroundImageV2 { get; set; }
        [ProtoMember(10)]
        public Image? GiftImage { get; set; }
        [ProtoMember(11)]
        public int InputType { get; set; }
        /// <summary>
        /// Tags 8, 9, 12, 13 and 15 are not mapped, so protobuf-net skips them when decoding.
        /// </summary>
        [ProtoMember(14)]
        public string ContentLanguage { get; set; }
        [ProtoMember(16)]
        public int QuickChatScene { get; set; }
        [ProtoMember(17)]
        public int CommunityFlaggedStatus { get; set; }

    }
}
