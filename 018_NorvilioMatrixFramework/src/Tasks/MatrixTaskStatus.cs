namespace Norvilio.MatrixFramework.Tasks;

/// <summary>
/// The order matters: the UI treats every value from Canceling on as "no longer running" and every
/// value from Completed on as finished.
/// </summary>
public enum MatrixTaskStatus
{
    Pending,
    Running,
    Canceling,
    Completed,
    Canceled,
    Failed,
}
