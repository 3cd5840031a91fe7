using Lantern.AsService;
using Microsoft.Extensions.Localization;
using Norvilio.Tracer;

namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// What a simulator works with: the account's browser page, its credential and data, and where it
/// writes what it does.
/// </summary>
public interface ISimulationContext
{
    /// <summary>
    /// The account's own data the simulators keep between runs.
    /// </summary>
    Dictionary<string, string> ExtensionData { get; }

    void Screenshot();

    Task ScreenshotAsync(CancellationToken cancellationToken);

    BrowserSimulator? Browser { get; }

    IStringLocalizer? Localizer { get; }

    ITraceLogger? Tracer { get; }

    SimulationAccountCredential? AccountCredential { get; }

    IServiceProvider? Services { get; }
}
