/*
 * Registers the upload service as a singleton.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.ObjectStorage.Components;

public static class ObjectStorageComponentServiceCollectionExtensions
{
    public static IServiceCollection AddObjectStorageComponent(this IServiceCollection services)
    {
        services.AddSingleton<FileUploadService>();
        // The interface resolves the same instance, so providers, tasks and TaskChanged are shared
        // by both.
        services.AddSingleton<IFileUploadService>(sp => sp.GetRequiredService<FileUploadService>());
        return services;
    }
}
