using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework;

public static class MatrixServiceCollectionExtensions
{
    public static IServiceCollection AddMatrix(this IServiceCollection services, Action<MatrixOptions> configure)
    {
        var options = new MatrixOptions();
        configure(options);
        services.AddSingleton(options);
        services.AddSingleton<MatrixState>();
        services.AddSingleton<EnvironmentState>();
        services.AddMatrixTasks();
        return services;
    }

    public static IServiceCollection AddMatrixFlow(this IServiceCollection services) => services;

    public static IServiceCollection AddMatrixFlowDbContext(this IServiceCollection services, string systemDataFolder, Func<string?> userDataFolder) => services;

    /// <summary>
    /// The matrix database: <c>{systemDataFolder}/{name}.db</c>.
    /// </summary>
    public static IServiceCollection AddMatrixDbContext(this IServiceCollection services, string systemDataFolder, string name = "autorun")
    {
        Directory.CreateDirectory(systemDataFolder);
        var path = Path.Combine(systemDataFolder, $"{name}.db");
        services.AddMatrixTaskDbContexts(systemDataFolder);
        return services.AddDbContextFactory<MatrixDbContext>(options => options.UseSqlite($"Data Source={path}"));
    }
}
