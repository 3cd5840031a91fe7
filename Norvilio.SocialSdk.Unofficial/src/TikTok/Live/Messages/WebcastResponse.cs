/*
 * Batch of messages in one response, plus a NeedsAck flag that only decoding can set because its
 * setter is private.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract]
    internal class WebcastResponse
    {
        /// <summary>
        /// MessagesList has no initializer, so it is null when a response carries no tag-1 entries.
        /// </summary>
        [ProtoMember(1)]
        public List<WebcastMessage> MessagesList { get; set; }
        [ProtoMember(9)]
        public bool NeedsAck { get; private set; }
    }
}
