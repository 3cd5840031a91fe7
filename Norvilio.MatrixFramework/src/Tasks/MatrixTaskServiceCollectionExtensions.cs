using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Pool;
using Norvilio.MatrixFramework.Stores;
using Norvilio.Tracer;

namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// The task, pool and trace services of the matrix; AddMatrix and AddMatrixDbContext call these.
/// </summary>
internal static class MatrixTaskServiceCollectionExtensions
{
    internal static IServiceCollection AddMatrixTasks(this IServiceCollection services)
    {
        services.AddSingleton<TraceConsole>();
        services.AddSingleton<MatrixTaskScheduler>();
        services.AddSingleton<MatrixPoolState>();
        return services;
    }

    /// <summary>
    /// The task log and usage databases, beside the matrix database in the system data folder.
    /// </summary>
    internal static IServiceCollection AddMatrixTaskDbContexts(this IServiceCollection services, string systemDataFolder)
    {
        services.AddDbContextFactory<MatrixLogDbContext>(
            x => x.UseSqlite($"Data Source={Path.Combine(systemDataFolder, "matrix-log.db")}"), ServiceLifetime.Singleton);
        services.AddDbContextFactory<MatrixUsageDbContext>(
            x => x.UseSqlite($"Data Source={Path.Combine(systemDataFolder, "matrix-usage.db")}"), ServiceLifetime.Singleton);
        return services;
    }
}

public static class MatrixStateTaskExtensions
{
    /// <summary>
    /// The scheduler the accounts of the state run their tasks with.
    /// </summary>
    extension(MatrixState state)
    {
        public MatrixTaskScheduler TaskState => state.Services.GetRequiredService<MatrixTaskScheduler>();
    }
}
