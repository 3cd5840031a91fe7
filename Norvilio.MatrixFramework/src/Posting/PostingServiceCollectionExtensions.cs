using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Norvilio.MatrixFramework.Posting.Schedule;
using Norvilio.MatrixFramework.Posting.Stores;

namespace Norvilio.MatrixFramework.Posting;

public static class PostingServiceCollectionExtensions
{
    public static IServiceCollection AddMatrixPosting(this IServiceCollection services) => services.AddSingleton<PostingScheduleManager>();

    /// <summary>
    /// The posting database: <c>{systemDataFolder}/posting.db</c>.
    /// </summary>
    public static IServiceCollection AddMatrixPostingDbContext(this IServiceCollection services, string systemDataFolder)
    {
        Directory.CreateDirectory(systemDataFolder);
        return services.AddDbContextFactory<PostingDbContext>(options => options.UseSqlite($"Data Source={Path.Combine(systemDataFolder, "posting.db")}"));
    }
}
