/*
 * Calls the service's speech endpoints through the base client: a GET looks up a stored record by
 * hash, and a POST submits a recognition request. Unlike the face recognizer, neither call goes
 * through a retry policy.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Norvilio.Identity;
using Welrevel.Extensions.Http;

namespace Norvilio.Recognition
{
    internal class SpeechRecognizer(IHttpClientFactory httpClientFactory, AuthState state) : RecognizerBaseClient(httpClientFactory, state), ISpeechRecognizer
    {
        public async Task<string?> GetRecordAsync(string hash, CancellationToken cancellationToken = default)
        {
            using var http = CreateHttpClient();

            using var response = await http.GetAsync($"recognize/speech?hash={hash}", cancellationToken).ConfigureAwait(false);
            // Both 404 and 204 mean no record and return null. Any other non-success status throws
            // from EnsureSuccessStatusCode, and on success the raw body text is returned unparsed.
            if (response.StatusCode is HttpStatusCode.NotFound || response.StatusCode is HttpStatusCode.NoContent)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            var record = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return record;
        }

        public async Task<SpeechRecognizeResult> RecognizeAsync(SpeechRecognizeRequest request, CancellationToken cancellationToken = default)
        {
            using var http = CreateHttpClient();

            using var response = await http.PostAsJsonAsync("recognize/speech", request, cancellationToken).ConfigureAwait(false);
            // This uses the not-null variant of the API result reader, whereas the face path uses
            // ReadFromApiResultAsync.
            var result = await response.ReadFromApiNotNullResultAsync<SpeechRecognizeResult>(cancellationToken).ConfigureAwait(false);
            return result;
        }
    }
}
