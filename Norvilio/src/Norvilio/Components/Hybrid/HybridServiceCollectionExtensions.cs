using Norvilio.Identity.Components;
using Norvilio.Identity.Components.Client.Internal;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Localization;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Components.Hybrid;

public static class HybridServiceCollectionExtensions
{
    /// <summary>
    /// Registers what the hybrid app's components need: localization (for UseStaticStringLocalizer), FluentUI,
    /// the action dispatcher, authorization with a settable state, the device info and the configuration.
    /// </summary>
    public static IServiceCollection AddHybridServices(this IServiceCollection services, HybridConfiguration configuration)
    {
        services.AddSingleton(configuration);
        services.AddCompositeLocalization();
        services.AddLocalizationCommonResource();
        services.AddFluentUIComponents();
        services.AddActionDispatcher();
        services.AddAuthorizationCore();
        services.AddCascadingAuthenticationState();
        services.TryAddSingleton<AuthenticationStateProvider, SetableAuthenticationStateProvider>();
        services.TryAddSingleton<IDeviceInfoProvider, HybridAppDeviceInfoProviderProvider>();
        return services;
    }
}
