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

public static class MatrixTaskStatusExtensions
{
    public static string ToDisplayText(this MatrixTaskStatus status) => status switch
    {
        MatrixTaskStatus.Pending => "等待中",
        MatrixTaskStatus.Running => "运行中",
        MatrixTaskStatus.Canceling => "正在停止",
        MatrixTaskStatus.Completed => "已完成",
        MatrixTaskStatus.Canceled => "已取消",
        _ => "失败",
    };
}
