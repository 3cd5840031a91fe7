/*
 * Registers the named HTTP client that AvatarProvider resolves through HttpClientName, aimed at
 * the asset API's versioned root, and adds AvatarProvider as a scoped service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Welrevel.Extensions.Http;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Norvilio.AssetServices.Client;

public static class AssetServiceCollectionExtensions
{
	internal const string HttpClientName = "assets";

	public static IServiceCollection AddAssetsClient(
		this IServiceCollection services,
		Action<HttpClientOptions> optionsAction)
	{
        var options = new HttpClientOptions();
        optionsAction(options);

		// Trimming and then appending the slash turns both "srv" and "srv/" into "srv/api/v1/".
		// The trailing slash lets relative paths such as "assets/avatar" resolve beneath v1 rather
		// than replace its last segment.
		var baseAddress = options.BaseAddress.TrimEnd('/') + "/api/v1/";

		#region Browser

		if(OperatingSystem.IsBrowser())
		{
			services.AddHttpClient(HttpClientName, http =>
				http.BaseAddress = new Uri(baseAddress, UriKind.RelativeOrAbsolute))
				.AddApiErrorHandler();
		}

		#endregion

		#region Native

		else
		{
			// Outside the browser, a SocketsHttpHandler bypasses any proxy and decompresses every
			// supported encoding.
			services.AddHttpClient(HttpClientName, http =>
				{
					http.BaseAddress = new Uri(baseAddress, UriKind.RelativeOrAbsolute);
					http.DefaultRequestHeaders.Accept.Add(
						new MediaTypeWithQualityHeaderValue("application/json"));
				})
				.AddApiErrorHandler()
				.ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
				{
					UseProxy = false,
					Proxy = null,
					AutomaticDecompression = DecompressionMethods.All
				});
		}

		#endregion

		return services.AddScoped<AvatarProvider>();
	}
}
