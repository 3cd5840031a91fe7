namespace Norvilio.SocialSdk.Automation;

/// <summary>
/// Why a simulated job on a platform failed.
/// </summary>
public enum SimulateErrorCode
{
    None,
    Unknown,
    UserCanceled,
    Timeout,
    NotSupported,
    NotLoggedIn,
    NoContent,
    FileNotFound,
}

public static class SimulateErrorCodeExtensions
{
    public static string ToDisplayText(this SimulateErrorCode code) => code switch
    {
        SimulateErrorCode.None => "成功",
        SimulateErrorCode.UserCanceled => "已取消",
        SimulateErrorCode.Timeout => "超时",
        SimulateErrorCode.NotSupported => "平台暂不支持",
        SimulateErrorCode.NotLoggedIn => "账号未登录",
        SimulateErrorCode.NoContent => "没有可发布的内容",
        SimulateErrorCode.FileNotFound => "素材文件不存在",
        _ => "未知错误",
    };
}

/// <summary>
/// A simulated job failed for a known reason.
/// </summary>
public class SimulateException(SimulateErrorCode code, string message) : Exception(message)
{
    public SimulateErrorCode Code { get; } = code;
}
