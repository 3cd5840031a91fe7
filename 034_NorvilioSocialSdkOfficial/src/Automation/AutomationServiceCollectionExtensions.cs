using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.SocialSdk.Automation;

public static class AutomationServiceCollectionExtensions
{
    /// <summary>
    /// Registers the social automation (browser simulators); it registers what the area has so far.
    /// </summary>
    public static IServiceCollection AddSocailAutomationServices(this IServiceCollection services) => services;
}
