/*
 * Registers the client in a service collection. It runs the caller's options callback, keeps the
 * result as a singleton, and sets up a named HTTP client rooted at the service's versioned API
 * path with a fifteen-minute timeout. Outside the browser, that client also gets a socket handler
 * with no proxy and all decompression methods. It then adds a localization resource, event bus
 * wiring, an API error handler and the service singletons.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;
using Welrevel.Utils;
using Welrevel.Extensions.Http;
using Welrevel.Extensions.Localization;
using System.Net.Http.Json;
using System.Threading;
using System.Linq;


namespace Norvilio.Omni
{
    public static class OmniClientServiceCollectionExtensions
    {
        /// <summary>
        /// One name links the HTTP client registration and its localization resource.
        /// </summary>
        internal const string HttpClientName = "omni";

        public static IServiceCollection AddOmniClient(this IServiceCollection services, Action<OmniClientOptions> optionsAction)
        {
            var options = new OmniClientOptions();
            // The callback must set BaseAddress, because a null value makes the trim below throw.
            optionsAction(options);
            services.AddSingleton(options);

            // Trailing slashes are cut so the path is joined only once: "host/" and "host" both
            // become "host/api/v1/".
            var baseAddress = options.BaseAddress.TrimEnd('/') + "/api/v1/";
            // Browser builds get no custom primary handler, so the socket handler below is set up
            // only on other platforms.
            if (OperatingSystem.IsBrowser())
            {
                services.AddHttpClient(HttpClientName, http =>
                {
                    http.BaseAddress = new Uri(baseAddress);
                    http.Timeout = TimeSpan.FromMinutes(15);
                })
                .AddApiErrorHandler();
            }
            else
            {
                services.AddHttpClient(HttpClientName, http =>
                {
                    http.BaseAddress = new Uri(baseAddress);
                    http.Timeout = TimeSpan.FromMinutes(15);
                })
                .AddApiErrorHandler()
                .ConfigurePrimaryHttpMessageHandler(() => new System.Net.Http.SocketsHttpHandler
                {
                    UseProxy = false,
                    Proxy = null,
                    AutomaticDecompression = System.Net.DecompressionMethods.All,
                });
            }
            services.AddLocalizationResource(HttpClientName, "Localization.omni", typeof(OmniState).Assembly.GetName().Name!);
            services.AddEventBusOmniMessage();
            services.AddSingleton<Welrevel.Extensions.Exceptions.IApiErrorHandler, OmniApiErrorHandler>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniAIService, Norvilio.Omni.Services.OmniAIService>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniCoreService, Norvilio.Omni.Services.OmniCoreService>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniPostScheduler, Norvilio.Omni.Services.OmniPostScheduler>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniQueryService, Norvilio.Omni.Services.OmniQueryService>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniStatsService, Norvilio.Omni.Services.OmniStatsService>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniBotService, Norvilio.Omni.Services.OmniBotService>();
            services.AddSingleton<Norvilio.Omni.Services.IOmniQuickReplyService, Norvilio.Omni.Services.OmniQuickReplyService>();
            // OmniState is registered as a singleton through an explicit descriptor, which names
            // it as both service and implementation.
            services.Add(new ServiceDescriptor(
                typeof(OmniState),
                typeof(OmniState),
                ServiceLifetime.Singleton));
            return services;
        }
    }
}
