using Lantern.AsService;
using Microsoft.Extensions.DependencyInjection;

namespace Lantern;

public static class BrowserSimulatorPoolServiceCollectionExtensions
{
    /// <summary>
    /// Adds a pool of browser pages; it is resolved as the <see cref="BrowserSimulatorPool"/> keyed by its name.
    /// </summary>
    public static IServiceCollection AddBrowserSimulatorPool(this IServiceCollection services, string name,
        Action<BrowserSimulatorPoolOptions> configure)
        => services.AddKeyedSingleton(name, new BrowserSimulatorPool(configure));
}
