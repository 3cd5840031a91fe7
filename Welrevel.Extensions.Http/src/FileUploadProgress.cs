namespace Welrevel.Extensions.Http;

public class FileUploadProgress
{
    /// <summary>
    /// 总字节数
    /// </summary>
    public long Total { get; init; }

    /// <summary>
    /// 已完成字节数
    /// </summary>
    public long Completed { get; init; }

    /// <summary>
    /// 错误信息
    /// </summary>
    public string? Error { get; init; }
}
