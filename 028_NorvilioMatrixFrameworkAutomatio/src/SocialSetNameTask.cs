using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Automation;

/// <summary>
/// Plain account task, queued by ExecuteSetNameTask only when the account has a browser.
/// </summary>
class SocialSetNameTask : MatrixAccountTask
{
    private string _newName;

    public SocialSetNameTask(MatrixAccount account, string newName) : base(account)
    {
        this._newName = newName;
    }

    public override MatrixOperationType OperationType => MatrixOperationType.EditingName;
}
