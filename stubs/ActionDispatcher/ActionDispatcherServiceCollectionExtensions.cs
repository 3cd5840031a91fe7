// Stands in for SourceGeneration.ActionDispatcher's DI registration: one bus serves as dispatcher and subscriber.
using Microsoft.Extensions.DependencyInjection;

namespace SourceGeneration.ActionDispatcher;

public static class ActionDispatcherServiceCollectionExtensions
{
    public static IServiceCollection AddActionDispatcher(this IServiceCollection services)
    {
        services.AddSingleton<ActionDispatcher>();
        services.AddSingleton<IActionDispatcher>(sp => sp.GetRequiredService<ActionDispatcher>());
        services.AddSingleton<IActionSubscriber>(sp => sp.GetRequiredService<ActionDispatcher>());
        services.AddSingleton<ActionInvoker>();
        return services;
    }
}
