/*
 * Logs the account in through an opened browser simulator, passes the returned user to
 * UpdateAccountAsync, then optionally authorizes API access in the same simulator session.
 */
namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public class SocialSimulateLoginTask : SocialAccountBrowserTask
{
    /// <summary>
    /// Set once at construction. ExecuteLoginTask passes false unless the caller asks otherwise.
    /// </summary>
    private bool _autoAuthorizeApi;

    public SocialSimulateLoginTask(MatrixAccount account, bool autoAuthorizeApi) : base(account)
    {
        _autoAuthorizeApi = autoAuthorizeApi;
    }

    public override MatrixOperationType OperationType => MatrixOperationType.Login;

    protected override async Task ExecuteAsync()
    {
        var simulator = await OpenSimulatorAsync().ConfigureAwait(false);
        var user = await simulator.LoginAsync(Cancellation).ConfigureAwait(false);
        // Runs before the null check, so UpdateAccountAsync is called even when login returns no
        // user.
        await UpdateAccountAsync(user).ConfigureAwait(false);
        if (user == null)
        {
            throw new InvalidOperationException("登录失败");
        }

        // Reached only after a non-null login result.
        if (_autoAuthorizeApi)
        {
            await simulator.AuthorizeApiAsync(Cancellation).ConfigureAwait(false);
        }
    }
}
