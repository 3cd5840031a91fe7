/*
 * Has the platform simulator authorize API access for the account, using the browser session this
 * task opens.
 */
using Norvilio.SocialSdk.Unofficial;
using Microsoft.Extensions.DependencyInjection;

namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

class SocialSimulateApiAuthorizeTask : SocialAccountBrowserTask
{
    public SocialSimulateApiAuthorizeTask(MatrixAccount account) : base(account)
    {
    }

    public override MatrixOperationType OperationType => MatrixOperationType.PerformingBrowserLogin;

    protected override async Task ExecuteAsync()
    {
        // Opening the simulator comes first, because AuthorizeApiAsync runs on that instance. No
        // account data is written back afterwards.
        var simulator = await OpenSimulatorAsync().ConfigureAwait(false);
        await simulator.AuthorizeApiAsync(Cancellation).ConfigureAwait(false);
    }
}
