namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// A task done by one account. While it runs it is the account's CurrentTask; the account shows
/// its progress or error in TaskStatusText and HasError.
/// </summary>
public abstract class MatrixAccountTask(MatrixAccount account) : MatrixTask
{
    public MatrixAccount Account { get; } = account;

    public abstract MatrixOperationType OperationType { get; }

    public override string Name => OperationType.ToDisplayText();

    protected internal override Guid? AccountId => Account.Id;

    protected override Task ExecuteAsync() => Task.CompletedTask;

    protected override void OnStatusChanged()
    {
        switch (Status)
        {
            case MatrixTaskStatus.Running:
                Account.CurrentTask = this;
                Account.HasError = false;
                Account.TaskStatusText = $"正在{Name}";
                break;
            case MatrixTaskStatus.Canceling:
                Account.TaskStatusText = $"正在停止{Name}";
                break;
            case MatrixTaskStatus.Failed:
                Account.HasError = true;
                Account.TaskStatusText = $"{Name}失败：{Exception?.Message}";
                break;
            default:
                Account.TaskStatusText = null;
                break;
        }

        if (Status >= MatrixTaskStatus.Completed && Account.CurrentTask == this)
        {
            Account.CurrentTask = null;
        }

        Account.IsRunning = Account.CurrentTask != null;

        Account.State.AcceptChanges();
    }
}
