/*
 * Registers a localization resource called "common" on the service collection, tied to the
 * assembly that contains this class.
 */
using Microsoft.Extensions.DependencyInjection;
using Welrevel.Extensions.Localization;

namespace Norvilio;

public static class LocalizationCommonResourceExtensions
{
    /// <summary>
    /// Add common localization resource.
    /// </summary>
    /// <param name="builder">The service collection.</param>
    public static IServiceCollection AddLocalizationCommonResource(this IServiceCollection builder)
    {
        // The assembly name comes from this class's own assembly, not the caller's.
        return builder.AddLocalizationResource(string.Empty, "common", typeof(LocalizationCommonResourceExtensions).Assembly.GetName().Name!);
    }
}
