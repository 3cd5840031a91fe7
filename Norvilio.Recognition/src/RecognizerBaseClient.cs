/*
 * Gives speech clients a new recognition HttpClient on each call. It adds a bearer token when the
 * shared auth state has one, and an Accept-Language header taken from the calling thread's UI
 * culture at that moment.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Norvilio.Identity;

namespace Norvilio.Recognition
{
    internal class RecognizerBaseClient(IHttpClientFactory httpClientFactory, AuthState state)
    {
        protected HttpClient CreateHttpClient()
        {
            var http = httpClientFactory.CreateClient("recognition");
            if (state.AccessToken is not null)
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", state.AccessToken);
            }
            http.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(Thread.CurrentThread.CurrentUICulture.Name));
            return http;
        }
    }
}
