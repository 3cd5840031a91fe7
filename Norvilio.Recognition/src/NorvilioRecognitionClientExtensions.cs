/*
 * Registers two named HTTP clients and the recognizers that use them. The recognition client runs
 * on a handler with proxy and cookies off and all decompression on, and serves the scoped speech
 * recognizer. The face-recognition client uses the default handler and serves a singleton face
 * recognizer. Both clients get a JSON Accept header and the base address the caller supplies.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Norvilio;
using Norvilio.Identity.Client;
using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.Recognition
{
    public static class NorvilioRecognitionClientExtensions
    {
        /// <summary>
        /// These names must match the string literals passed to CreateClient in
        /// RecognizerBaseClient and FaceRecognizer, which do not reference these constants.
        /// </summary>
        internal const string HttpClientName = "recognition";
        internal const string FaceHttpClientName = "face-recognition";

        public static IServiceCollection AddRecognitionClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
        {
            var options = new HttpClientOptions();
            // The options action runs once, at registration, and only the base address string is
            // captured. The Uri is built when a client is created, so a null or relative address
            // throws at that point, not here.
            optionsAction.Invoke(options);
            var baseAddress = options.BaseAddress;
            services.AddHttpClient(HttpClientName, http =>
            {
                http.BaseAddress = new Uri(baseAddress);
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            })
            .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                UseProxy = false,
                UseCookies = false,
                AutomaticDecompression = DecompressionMethods.All,
            });

            services.AddScoped<ISpeechRecognizer, SpeechRecognizer>();

            return services;
        }

        public static IServiceCollection AddFaceRecognitionClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
        {
            var options = new HttpClientOptions();
            optionsAction.Invoke(options);
            var baseAddress = options.BaseAddress;

            services.AddHttpClient(FaceHttpClientName, http =>
            {
                http.BaseAddress = new Uri(baseAddress);
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            });

            services.AddSingleton<IFaceRecognizer, FaceRecognizer>();

            return services;
        }
    }
}
