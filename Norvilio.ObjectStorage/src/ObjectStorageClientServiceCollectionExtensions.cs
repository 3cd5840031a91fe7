using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.ObjectStorage.Services;
using Welrevel.Extensions.Http;
using Welrevel.Extensions.Localization;

namespace Norvilio.ObjectStorage;

public static class ObjectStorageClientServiceCollectionExtensions
{
    public const string HttpClientName = "oss";

    /// <summary>
    /// Registers the "oss" HTTP client on the object storage server's API and the services on it.
    /// </summary>
    public static IServiceCollection AddObjectStorageClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient(HttpClientName, http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"))
            .AddApiErrorHandler()
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
            {
                UseProxy = false,
                Proxy = null,
                AutomaticDecompression = DecompressionMethods.All
            });
        services.AddLocalizationResource(HttpClientName, "Localization.oss", typeof(ObjectStorageService).Assembly.GetName().Name!);
        services.AddSingleton<ObjectStorageService>();
        services.AddSingleton<IOssResourceService>(sp => sp.GetRequiredService<ObjectStorageService>());
        services.AddSingleton<IOssUploadService>(sp => sp.GetRequiredService<ObjectStorageService>());
        services.AddSingleton<ObjectStorageState>();
        return services;
    }
}
