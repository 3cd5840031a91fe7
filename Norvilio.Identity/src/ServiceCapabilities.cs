namespace Norvilio.Identity;

/// <summary>
/// 应用 (服务能力) Id
/// </summary>
public static class ServiceCapabilities
{
    /// <summary>
    /// 矩阵 (社交平台模拟)
    /// </summary>
    public const long MatrixSocialSimulate = 1;
}
