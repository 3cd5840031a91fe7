using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.MatrixFramework;

/// <summary>
/// The Matrix framework's registrations; each registers what its area has so far.
/// </summary>
public static class MatrixServiceCollectionExtensions
{
    public static IServiceCollection AddMatrix(this IServiceCollection services, Action<MatrixOptions> optionsAction)
    {
        var options = new MatrixOptions();
        optionsAction(options);
        return services.AddSingleton(options);
    }

    public static IServiceCollection AddMatrixFlow(this IServiceCollection services) => services;

    public static IServiceCollection AddMatrixDbContext(this IServiceCollection services, string systemDataFolder, string name) => services;

    public static IServiceCollection AddMatrixFlowDbContext(this IServiceCollection services, string systemDataFolder, Func<string?> userDataFolder) => services;
}
