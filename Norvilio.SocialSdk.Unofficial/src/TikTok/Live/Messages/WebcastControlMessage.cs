/*
 * Control notice that pairs a ControlAction code with a tips text, decoded from tags 2 and 3.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;

    [ProtoContract]
    internal class WebcastControlMessage
    {
        [ProtoMember(2)]
        public ControlAction Action { get; set; }
        [ProtoMember(3)]
        public string Tips { get; set; }
    }
}
