using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.ObjectStorage;

public static class ObjectStorageClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers the "oss" HTTP client on the object storage server's API.
    /// </summary>
    public static IServiceCollection AddObjectStorageClient(this IServiceCollection services, Action<HttpClientOptions> optionsAction)
    {
        var options = new HttpClientOptions();
        optionsAction(options);
        services.AddHttpClient("oss", http => http.BaseAddress = new Uri(options.BaseAddress!.TrimEnd('/') + "/api/v1/"));
        return services;
    }
}
