/*
 * Opens a live-room message stream for a user name in two stages. First, a short-lived HttpClient
 * looks up the room with GetRoomInfoAsync and then fetches protobuf connection data for that room
 * id. Next, the room id and connection data go to InternalLiveClient, whose ListenAsync messages
 * are passed on one by one until cancellation, the end of the stream or any exception. If the room
 * lookup fails, the stream ends empty with no error. Errors from the connection fetch, however,
 * reach the caller.
 */
namespace Norvilio.SocialSdk.Unofficial.TikTok.Live
{
    using Norvilio.SocialSdk.Unofficial.TikTok.Live.Messages;
    using ProtoBuf;
    using Welrevel.Results;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;

    internal partial class TikTokLiveClient
    {
        /// <summary>
        /// The factory is stored so that each ConnectAsync call creates its own HttpClient.
        /// </summary>
        private IHttpClientFactory httpClientFactory;
        public TikTokLiveClient(IHttpClientFactory httpClientFactory)
        {
            this.httpClientFactory = httpClientFactory;
        }
        /// <summary>
        /// The EnumeratorCancellation attribute lets a token passed to WithCancellation on the
        /// returned stream reach cancellationToken.
        /// </summary>
        public async IAsyncEnumerable<TikTokLiveMessage> ConnectAsync(string username,[System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            TikTokLiveRoomInfo roomInfo;
            WebcastConnectionData webcastConnectionData;

            // The HttpClient is disposed before the socket client starts, so it covers only the
            // two lookup requests.
            using (HttpClient httpClient = httpClientFactory.CreateClient())
            {
                var info = await GetRoomInfoAsync(httpClient, username, cancellationToken).ConfigureAwait(false);
                // A failed or empty room lookup ends the stream with no items instead of throwing.
                if (!info.IsOk || info.Value == null)
                {
                    yield break;
                }
                roomInfo = info.Value;

                // Any exception thrown here, such as a rate-limit error or a failed fetch,
                // propagates to whoever is enumerating the stream.
                webcastConnectionData = await GetWebcastConnectionDataAsync(httpClient, roomInfo.RoomId, cancellationToken).ConfigureAwait(false);
            }

            // The client is disposed when enumeration finishes, whether it ends normally, breaks
            // or is cancelled.
            using var client = new InternalLiveClient(roomInfo.RoomId, webcastConnectionData);

            // The enumerator is driven by hand because C# forbids yield return inside a try that
            // has a catch clause. MoveNextAsync runs inside the try, and the yield happens outside
            // it.
            await using var enumerator = client.ListenAsync(cancellationToken).GetAsyncEnumerator(cancellationToken);
            while (!cancellationToken.IsCancellationRequested)
            {
                bool hasNext;
                try
                {
                    hasNext = await enumerator.MoveNextAsync().ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Any exception from the inner stream, including cancellation, ends this
                    // stream quietly without reaching the caller.
                    break;
                }
                catch
                {
                    // WebSocket 断开等异常，直接退出
                    break;
                }
                if (!hasNext) break;
                yield return enumerator.Current;

            }
        }
        /// <summary>
        /// Fetches the room's connection data with up to three GET attempts, then decodes the
        /// protobuf body and adds the cookie header. Example: if the first attempt returns 500 and
        /// the second returns 200, the loop stops at i = 1. Three responses of 500 end in an
        /// exception reporting 500. Any status other than 500, such as 429, stops the retries at
        /// once.
        /// </summary>
        static async Task<WebcastConnectionData> GetWebcastConnectionDataAsync(HttpClient httpClient, long roomId, CancellationToken cancellationToken)
        {
            // The request URL carries the room id as a query parameter.
            string reqUrl = $"https://tiktok.eulerstream.com/webcast/fetch?client=ttlive-net&uuc=1&room_id={roomId}"; ;

            HttpResponseMessage? response = null;
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // The response from the previous attempt is disposed before it is replaced, so
                    // only the last response stays open.
                    response?.Dispose();
                    response = await httpClient.GetAsync(reqUrl, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // On the third failed attempt, the exception is wrapped and rethrown. Earlier
                    // failures wait 200 ms before the next try.
                    if (i == 2)
                    {
                        throw new Exception($"请求直播间连接失败，{ex.Message}", ex);
                    }
                    await Task.Delay(200, cancellationToken).ConfigureAwait(false);
                }
                // Only a 500 status causes a retry. Every other status, success or error, is
                // handled below.
                if (response != null && response.StatusCode != HttpStatusCode.InternalServerError)
                {
                    break;
                }

            }
            // Whenever this point is reached, response is not null, because an exception on the
            // third attempt has already thrown. The using statement disposes the response on every
            // exit path below.
            using var finalResponse = response!;
            if (!response!.IsSuccessStatusCode)
            {
                if (response.StatusCode == HttpStatusCode.TooManyRequests)
                {
                    if (response.Headers.TryGetValues("RateLimit-Reset", out var resetVal))
                    {

                        // The header is read as seconds and shown as minutes:seconds. For example,
                        // "90" becomes 01:30 in the message.
                        TimeSpan resetTime = TimeSpan.FromSeconds(long.Parse(resetVal.First()));
                        throw new HttpRequestException($"访问过于频繁，请在 {resetTime:mm\\:ss} 后尝试。");
                    }
                    else
                    {
                        throw new HttpRequestException($"访问过于频繁，已被限制访问");
                    }
                }
                throw new HttpRequestException($"请求直播间连接失败 [{(int)response.StatusCode}].");
            }

            using var contentStream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            // The body is decoded straight from the stream as a protobuf WebcastConnectionData.
            WebcastConnectionData connectionData = Serializer.Deserialize<WebcastConnectionData>(contentStream);
            // Only the first value of the cookie header is kept. Without that header, Cookie stays
            // null.
            if (response.Headers.TryGetValues("x-set-tt-cookie", out var cookieVal))
            {
                connectionData.Cookie = cookieVal.FirstOrDefault();
            }
            return connectionData;
        }
    }
}
