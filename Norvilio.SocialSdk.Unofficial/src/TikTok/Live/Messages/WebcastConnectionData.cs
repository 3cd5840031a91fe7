/*
 * Connection details returned by the fetch request in TikTokLiveClient, which are handed on to
 * InternalLiveClient.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract]
    internal class WebcastConnectionData
    {

        [ProtoMember(2)]
        public string Cursor { get; set; }
        [ProtoMember(5)]
        public string InternalExt { get; set; }
        [ProtoMember(7)]
        public Dictionary<string, string> RouteParamsMap { get; set; }
        [ProtoMember(10)]
        public string? WssUrl { get; set; }
        /// <summary>
        /// Cookie has no ProtoMember, so decoding never fills it. GetWebcastConnectionDataAsync
        /// sets it afterwards from a response header.
        /// </summary>
        public string Cookie { get; set; }
    }
}
