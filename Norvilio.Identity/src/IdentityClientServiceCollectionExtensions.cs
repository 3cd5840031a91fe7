/*
 * Registers the named identity HTTP client, the auth localization resource, the error handler, the
 * auth client and a singleton auth state. The options callback runs once, at registration time.
 * The same options object is then captured by the AuthState factory. Browser builds keep the
 * default primary handler. Other platforms use a SocketsHttpHandler with no proxy and every
 * decompression method enabled.
 */
using System;
using System.Net;
using System.Net.Http;
using Norvilio.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Http;
using Welrevel.Extensions.Localization;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Identity;

public static class IdentityClientServiceCollectionExtensions
{
    public const string HttpClientName = "identity";

    public static IServiceCollection AddIdentityClient(this IServiceCollection services,
        Action<IdentityClientOptions> optionsAction, Action<AuthState>? stateInit = null)
    {
        var options = new IdentityClientOptions();

        optionsAction(options);

        // Trailing slashes are trimmed first so the suffix never doubles: a base of "srv/" or
        // "srv" both yield "srv/api/v1/".
        var baseAddress = options.BaseAddress.TrimEnd('/') + "/api/v1/";

        // SocketsHttpHandler is not supported in the browser, so that branch leaves the platform's
        // own primary handler in place.
        if (OperatingSystem.IsBrowser())
        {
            services.AddHttpClient(
                    HttpClientName,
                    http =>
                    {
                        http.BaseAddress = new Uri(baseAddress, UriKind.RelativeOrAbsolute);
                    })
                .AddApiErrorHandler();
        }
        else
        {
            services.AddHttpClient(
                    HttpClientName,
                    http =>
                    {
                        http.BaseAddress = new Uri(baseAddress, UriKind.RelativeOrAbsolute);
                    })
                .AddApiErrorHandler()
                .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
                {
                    UseProxy = false,
                    Proxy = null,
                    AutomaticDecompression = DecompressionMethods.All
                });
        }

        services.AddLocalizationResource("auth", "Localization.auth", typeof(AuthState).Assembly.GetName().Name!);

        services.AddEventBusIdentityUserMessage();

        services.AddSingleton<AuthClient>();
        services.AddSingleton<IApiErrorHandler, IdentityErrorHandler>();

        // The factory runs on first resolution. It reuses the options captured above and invokes
        // stateInit once before the singleton is handed out.
        services.AddSingleton(sp =>
        {
            var state = new AuthState(options,
                sp.GetRequiredService<AuthClient>(),
                sp.GetRequiredService<IActionDispatcher>(),
                sp.GetRequiredService<ILogger<AuthState>>());

            stateInit?.Invoke(state);

            return state;
        });

        return services;
    }
}
