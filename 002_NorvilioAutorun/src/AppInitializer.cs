using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Posting.Schedule;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace Norvilio.Autorun;

/// <summary>
/// Started by the Lantern app when it is built, before the main window opens: loads the matrix and restores the sign-in
/// from the stored credentials. The other areas' start-up work is added here as they land.
/// </summary>
internal class AppInitializer(AuthState authState, HybridConfiguration configuration, MatrixState matrixState,
    BusinessScopeManager businessScopes, AutoflowManager flows, PostingScheduleManager postingSchedules) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await matrixState.LoadAsync(cancellationToken);
        await businessScopes.LoadAsync(cancellationToken);
        await flows.LoadAsync(cancellationToken);
        await postingSchedules.LoadAsync(cancellationToken);
        // The sign-in (its refresh token) is kept across restarts; signing out forgets it.
        authState.OnSignedIn += SaveCredentials;
        authState.OnSignedOut += SaveCredentials;
        await authState.RestoreAsync(cancellationToken);
    }

    private void SaveCredentials() => configuration.SaveCredentials(authState.Credentials);

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
