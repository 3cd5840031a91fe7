/*
 * Registers DbContext services under a caller-supplied key, so that the same TContext type can
 * have several independent configurations. The first overload wraps a builder-only options action
 * into the provider-aware form. The second registers the keyed options through AddCoreServices,
 * then one unkeyed factory source, then a keyed factory and a keyed context that both resolve
 * their options with the same key. Every registration goes through TryAdd or TryAddSingleton, so
 * repeating a call with the same type and key keeps the first registration.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.EntityFrameworkCore;

public static class EFCoreKeyedServiceCollectionExtensions
{
    public static IServiceCollection AddKeyedDbContextFactory<TContext>(
        this IServiceCollection serviceCollection,
        object key,
        Action<DbContextOptionsBuilder>? optionsAction,
        ServiceLifetime lifetime = ServiceLifetime.Singleton)
        where TContext : DbContext
        => serviceCollection.AddKeyedDbContextFactory<TContext>(key, optionsAction == null ? null : (_, options) => optionsAction(options), lifetime);

    public static IServiceCollection AddKeyedDbContextFactory<TContext>(
        this IServiceCollection serviceCollection,
        object key,
        Action<IServiceProvider, DbContextOptionsBuilder>? optionsAction,
        ServiceLifetime lifetime = ServiceLifetime.Singleton)
        where TContext : DbContext
    {
        AddCoreServices<TContext>(serviceCollection, key, optionsAction, lifetime);

        // The factory source is unkeyed, so every key shares one singleton instance.
        serviceCollection.TryAddSingleton<IDbContextFactorySource<TContext>, DbContextFactorySource<TContext>>();

        serviceCollection.TryAdd(
            new ServiceDescriptor(
                typeof(IDbContextFactory<TContext>),
                key,
                (p, _) =>
                    new DbContextFactory<TContext>(
                        p,
                        p.GetRequiredKeyedService<DbContextOptions<TContext>>(key),
                        p.GetRequiredService<IDbContextFactorySource<TContext>>()),
                lifetime));

        serviceCollection.TryAdd(
            new ServiceDescriptor(
                typeof(TContext),
                key,
                (p, _) => ActivatorUtilities.CreateInstance<TContext>(p, p.GetRequiredKeyedService<DbContextOptions<TContext>>(key)),
                lifetime == ServiceLifetime.Transient ? ServiceLifetime.Transient : ServiceLifetime.Scoped));

        return serviceCollection;
    }

    private static void AddCoreServices<TContext>(
        IServiceCollection serviceCollection,
        object? key,
        Action<IServiceProvider, DbContextOptionsBuilder>? optionsAction,
        ServiceLifetime optionsLifetime)
        where TContext : DbContext
    {
        serviceCollection.TryAddSingleton<ServiceProviderAccessor>();

        serviceCollection.TryAdd(
            new ServiceDescriptor(
                typeof(DbContextOptions<TContext>),
                key,
                (p, _) => CreateDbContextOptions<TContext>(p, optionsAction),
                optionsLifetime));

        serviceCollection.TryAdd(
            new ServiceDescriptor(
                typeof(DbContextOptions),
                key,
                (p, k) => p.GetRequiredKeyedService<DbContextOptions<TContext>>(k),
                optionsLifetime));
    }

    private static DbContextOptions<TContext> CreateDbContextOptions<TContext>(
        IServiceProvider applicationServiceProvider,
        Action<IServiceProvider, DbContextOptionsBuilder>? optionsAction)
        where TContext : DbContext
    {
        // The builder starts from an empty extension dictionary. The application provider is set
        // before the caller's action runs, so the action receives a builder that already holds it.
        var builder = new DbContextOptionsBuilder<TContext>(
            new DbContextOptions<TContext>(new Dictionary<Type, IDbContextOptionsExtension>()));

        builder.UseApplicationServiceProvider(applicationServiceProvider);

        optionsAction?.Invoke(applicationServiceProvider, builder);

        return builder.Options;
    }
}
