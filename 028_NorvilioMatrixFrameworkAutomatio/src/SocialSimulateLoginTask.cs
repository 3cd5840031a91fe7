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
}
