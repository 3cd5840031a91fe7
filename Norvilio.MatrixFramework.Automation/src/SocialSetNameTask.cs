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

    /// <summary>
    /// The name is changed on the platform as a profile change with only the name set.
    /// </summary>
    protected override async Task ExecuteAsync()
    {
        var task = new SocialBrowserUpdateProfileTask(Account, _newName, null, null, null) { Tracer = Tracer };
        await Scheduler.RunAsync(task, Cancellation).ConfigureAwait(false);
        if (task.Exception != null)
        {
            throw task.Exception;
        }
    }
}
