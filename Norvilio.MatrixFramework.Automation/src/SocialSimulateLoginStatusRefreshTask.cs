/*
 * Checks whether the account is still logged in by reading the current login user, then writes
 * that result back to the account.
 */
namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public class SocialSimulateLoginStatusRefreshTask : SocialAccountBrowserTask
{
    public SocialSimulateLoginStatusRefreshTask(MatrixAccount account) : base(account)
    {
    }

    /// <summary>
    /// The display name follows the operation type's text, so both stay in step.
    /// </summary>
    public override string Name => OperationType.ToDisplayText();

    public override MatrixOperationType OperationType => MatrixOperationType.RefreshingLoginState;

    protected override async Task ExecuteAsync()
    {
        await UpdateAccountAsync(await GetLoginUserAsync().ConfigureAwait(false)).ConfigureAwait(false);
    }
}
