using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.Components;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Flow.Stores;
using Norvilio.MatrixFramework.Stores;
using Norvilio.MatrixFramework.Tasks;
using Welrevel.Extensions.Localization;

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
        services.AddSingleton<BusinessScopeManager>();
        services.AddMatrixTasks();
        services.AddLocalizationResource("mtx", "Localization.mtx", typeof(MatrixState).Assembly.GetName().Name!);
        return services;
    }

    public static IServiceCollection AddMatrixFlow(this IServiceCollection services) => services.AddSingleton<AutoflowManager>().AddSingleton<Flow.Schedule.AutoflowScheduleManager>();

    /// <summary>
    /// The flow database: <c>{systemDataFolder}/flow.db</c>.
    /// </summary>
    public static IServiceCollection AddMatrixFlowDbContext(this IServiceCollection services, string systemDataFolder, Func<string?> userDataFolder)
    {
        Directory.CreateDirectory(systemDataFolder);
        return services.AddDbContextFactory<AutoflowDbContext>(options => options.UseSqlite($"Data Source={Path.Combine(systemDataFolder, "flow.db")}").ConfigureWarnings(w => w.Ignore(SqliteEventId.FormatWarning)));
    }

    /// <summary>
    /// The matrix database: <c>{systemDataFolder}/{name}.db</c>.
    /// </summary>
    public static IServiceCollection AddMatrixDbContext(this IServiceCollection services, string systemDataFolder, string name = "autorun")
    {
        Directory.CreateDirectory(systemDataFolder);
        var path = Path.Combine(systemDataFolder, $"{name}.db");
        services.AddMatrixTaskDbContexts(systemDataFolder);
        // DbContextMigratior reads the declared column types through the SQLite scaffolder, which also guesses a type
        // from the values (TEXT holding digits, e.g. an account's RawId, "should be decimal"); the declared types are the model's.
        return services.AddDbContextFactory<MatrixDbContext>(options => options.UseSqlite($"Data Source={path}").ConfigureWarnings(w => w.Ignore(SqliteEventId.FormatWarning)));
    }
}
