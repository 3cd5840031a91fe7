using Norvilio.Components;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.Omni;
using Microsoft.Extensions.Logging;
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
    BusinessScopeManager businessScopes, AutoflowManager flows, OmniState omni, ILogger<AppInitializer> logger,
    PostingScheduleManager postingSchedules, Norvilio.MatrixFramework.Flow.Schedule.AutoflowScheduleManager flowSchedules) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await matrixState.LoadAsync(cancellationToken);
        await businessScopes.LoadAsync(cancellationToken);
        await flows.LoadAsync(cancellationToken);
        matrixState.SetOmniState(omni);
        await postingSchedules.LoadAsync(cancellationToken);
        await flowSchedules.LoadAsync(cancellationToken);
        // The sign-in (its refresh token) is kept across restarts; signing out forgets it.
        authState.OnSignedIn += SaveCredentials;
        authState.OnSignedIn += RefreshOmniAccounts;
        authState.OnSignedOut += SaveCredentials;
        await authState.RestoreAsync(cancellationToken);
    }

    private void SaveCredentials() => configuration.SaveCredentials(authState.Credentials);

    /// <summary>
    /// Binds the matrix accounts to the user's Omni accounts, in the background; without Omni the
    /// accounts stay unbound.
    /// </summary>
    private async void RefreshOmniAccounts()
    {
        try
        {
            await matrixState.RefreshOmniAccountsAsync();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to read the Omni accounts");
        }
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
