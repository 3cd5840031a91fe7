namespace Welrevel.Extensions.Exceptions;

public enum ApiErrorCode
{
    /// <summary>
    /// 未知错误
    /// </summary>
    UnknownError = 0,

    /// <summary>
    /// 操作错误
    /// </summary>
    OperationError = 2,

    /// <summary>
    /// 鉴权错误
    /// </summary>
    AuthError = 100,

    /// <summary>
    /// 续费错误
    /// </summary>
    RechargeError = 101,

    /// <summary>
    /// 对象存储系统错误
    /// </summary>
    ObjectStorageError = 110,

    /// <summary>
    /// OmniLog错误
    /// </summary>
    OmniError = 120,

    /// <summary>
    /// OmniLog平台错误
    /// </summary>
    OmniPlatformError = 121,

    /// <summary>
    /// OneSite服务错误
    /// </summary>
    OneSiteError = 130,

    /// <summary>
    /// 请求错误
    /// </summary>
    RequestError = 400,

    /// <summary>
    /// 响应错误
    /// </summary>
    ResponseError = 401,

    NotSupported = 501
}

public static class OperationErrorCodes
{
    /// <summary>
    /// 后台为被打断终止
    /// </summary>
    public const int ServerCancelled = 1;

    /// <summary>
    /// 操作参数无效
    /// </summary>
    public const int ParameterInvalid = 3;

    /// <summary>
    /// 操作失败
    /// </summary>
    public const int OperationFailed = 400;

    /// <summary>
    /// 权限不足
    /// </summary>
    public const int AccessDenied = 403;

    /// <summary>
    /// 未找到资源
    /// </summary>
    public const int ObjectNotFound = 404;

    /// <summary>
    /// 操作被中断
    /// </summary>
    public const int OperationInterrupted = 5;

    /// <summary>
    /// 操作超时
    /// </summary>
    public const int OperationTimeout = 6;

    /// <summary>
    /// 操作重复
    /// </summary>
    public const int OperationDuplicated = 7;

    /// <summary>
    /// 功能未实现
    /// </summary>
    public const int FeatureNotSupported = 501;

    /// <summary>
    /// 外部服务错误
    /// </summary>
    public const int ExternalServiceError = 502;
}
