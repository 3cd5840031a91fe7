/*
 * Sends a face image to the service's recognize/face endpoint and returns the parsed result. The
 * image comes either from a request the caller already built or from a URL, in which case it is
 * downloaded and base64-encoded first. Both public paths get a fresh authorized client from
 * CreateHttpClient and finish in RecognizeCoreAsync, which wraps the POST in a retry policy. For
 * URL input, IsSameOrigin decides whether the image is fetched with that authorized client or with
 * a second client that has no bearer header set by this class.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.Identity;
using Welrevel.Extensions.Http;
using Policy = Welrevel.Utils.Policy;

namespace Norvilio.Recognition
{
    internal class FaceRecognizer(IHttpClientFactory httpClientFactory, AuthState state) : IFaceRecognizer
    {
        public async Task<FaceRecognizeResult> RecognizeAsync(FaceRecognizeRequest request, CancellationToken cancellationToken = default)
        {
            using var http = CreateHttpClient();
            var result = await RecognizeCoreAsync(http, request, cancellationToken).ConfigureAwait(false);
            return result;
        }

        public async Task<FaceRecognizeResult> RecognizeAsync(string faceUrl, CancellationToken cancellationToken = default)
        {
            using var http = CreateHttpClient();
            // A relative URL, or one with the base address's scheme, host and port, reuses the
            // authorized client. Any other host gets a separate factory client, so the bearer
            // token set in CreateHttpClient is not sent there.
            using var download = IsSameOrigin(http, faceUrl) ? null : httpClientFactory.CreateClient("face-recognition");
            var source = download ?? http;
            // The download also retries on name-resolution and ended-response errors, not only
            // connection errors, which is a wider set than the POST in RecognizeCoreAsync. The
            // policy is given a count of 2 with a one-second wait.
            using var stream = await Policy
                .Handle<HttpRequestException>(x => x.HttpRequestError is HttpRequestError.ConnectionError || x.HttpRequestError is HttpRequestError.SecureConnectionError || x.HttpRequestError is HttpRequestError.NameResolutionError || x.HttpRequestError is HttpRequestError.ResponseEnded)
                .WaitAndRetryAsync(2, _ => TimeSpan.FromSeconds(1))
                .ExecuteAsync(() => source.GetStreamAsync(faceUrl, cancellationToken), cancellationToken)
                .ConfigureAwait(false);
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms, cancellationToken).ConfigureAwait(false);
            ms.Seek(0, SeekOrigin.Begin);
            // The whole image is held in memory, and base64 grows it by a third: for example, 300
            // KB of bytes becomes a 400 KB string.
            var base64 = Convert.ToBase64String(ms.ToArray());
            return await RecognizeCoreAsync(http, new FaceRecognizeRequest { Image = base64 }, cancellationToken).ConfigureAwait(false);
        }

        private static async Task<FaceRecognizeResult> RecognizeCoreAsync(HttpClient http, FaceRecognizeRequest request, CancellationToken cancellationToken = default)
        {
            using var response = await Policy
                .Handle<HttpRequestException>(x => x.HttpRequestError is HttpRequestError.ConnectionError || x.HttpRequestError is HttpRequestError.SecureConnectionError)
                .WaitAndRetryAsync(2, _ => TimeSpan.FromSeconds(1))
                .ExecuteAsync(() => http.PostAsJsonAsync("recognize/face", request, cancellationToken), cancellationToken);
            await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var result = await response.ReadFromApiResultAsync<FaceRecognizeResult>(cancellationToken).ConfigureAwait(false);
            return result;
        }

        private static bool IsSameOrigin(HttpClient http, string url)
        {
            if (http.BaseAddress is null)
            {
                return false;
            }
            // Resolving against the base makes a relative path such as images/a.jpg count as same
            // origin. A malformed URL makes the Uri constructor throw before any request is sent.
            var target = new Uri(http.BaseAddress, url);
            return Uri.Compare(target, http.BaseAddress, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        protected HttpClient CreateHttpClient()
        {
            var http = httpClientFactory.CreateClient("face-recognition");
            if (state.AccessToken is not null)
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
            }
            return http;
        }
    }
}
