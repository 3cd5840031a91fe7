/*
 * Refreshes insight data through the account's omni account and needs no browser. It finishes at
 * once when the account has none.
 */
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Automation;

class SocialInsightsRefreshTask : MatrixAccountTask
{
    public SocialInsightsRefreshTask(MatrixAccount account) : base(account)
    {
    }

    public override MatrixOperationType OperationType => MatrixOperationType.RefreshingInsights;

    protected override Task ExecuteAsync()
    {
        var omni = Account.GetOmniAccount();
        // A missing omni account is treated as success rather than as an error.
        if (omni == null)
        {
            return Task.CompletedTask;
        }

        return omni.RefreshInsightAsync(true);
    }
}
