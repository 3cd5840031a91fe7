/*
 * Envelope entry that pairs a Method name with the raw Payload bytes of an inner message, which
 * still need decoding.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    [ProtoContract]
    internal class WebcastMessage
    {
        [ProtoMember(1)]
        public string Method { get; set; }
        [ProtoMember(2)]
        public byte[] Payload { get; set; }
    }
}
