using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.SocialSdk.Automation;

public static class AutomationServiceCollectionExtensions
{
    /// <summary>
    /// Registers the social automation: the factory of the platforms' browser simulators.
    /// </summary>
    public static IServiceCollection AddSocailAutomationServices(this IServiceCollection services)
        => services.AddSingleton<ISocialSimulatorFactory, SocialSimulatorFactory>();
}
