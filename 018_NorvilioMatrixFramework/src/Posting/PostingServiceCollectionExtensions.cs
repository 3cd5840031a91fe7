using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.MatrixFramework.Posting;

/// <summary>
/// The posting area's registrations; each registers what the area has so far.
/// </summary>
public static class PostingServiceCollectionExtensions
{
    public static IServiceCollection AddMatrixPosting(this IServiceCollection services) => services;

    public static IServiceCollection AddMatrixPostingDbContext(this IServiceCollection services, string systemDataFolder) => services;
}
