using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Autorun;

/// <summary>
/// Started by the Lantern app when it is built, before the main window opens: loads the matrix and restores the sign-in
/// from the stored credentials. The other areas' start-up work is added here as they land.
/// </summary>
internal class AppInitializer(AuthState authState, MatrixState matrixState) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await matrixState.LoadAsync(cancellationToken);
        await authState.RestoreAsync(cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
