/*
 * Acknowledgement message with a fixed "ack" type and the Id being acknowledged.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;


    [ProtoContract]
    internal class WebcastAck
    {

        [ProtoMember(7)]
        public string Type { get; } = "ack";

        [ProtoMember(2)]
        public ulong Id { get; set; }
    }
}
