using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Autorun;

/// <summary>
/// Started by the Lantern app when it is built, before the main window opens; the areas' start-up
/// work (databases, sign-in, states) is added here as they land.
/// </summary>
internal class AppInitializer : IHostedService
{
    public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
