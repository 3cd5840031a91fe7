/*
 * Registers the "op" localization resource from this assembly, ApiOpErrorHandler as one
 * IApiErrorHandler, and the ApiErrorHandler that runs them all.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Welrevel.Extensions.Localization;

namespace Welrevel.Extensions.Exceptions;

public static class ExceptionDispatcherServiceExtensions
{
    public static void AddApiErrorHandler(this IServiceCollection services)
    {
        services.AddLocalizationResource("op", "Localization.op", typeof(ExceptionDispatcherServiceExtensions).Assembly.GetName().Name!);

        services.AddSingleton<IApiErrorHandler, ApiOpErrorHandler>();
        // TryAdd keeps any earlier registration. AddSingleton above adds another handler on each
        // call.
        services.TryAddSingleton<ApiErrorHandler>();
    }
}
