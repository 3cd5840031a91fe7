using System.Text.Json.Serialization;

namespace Welrevel.Extensions.Exceptions;

/// <summary>
/// 服务端返回的错误
/// </summary>
public class ApiError : IApiError
{
    public ApiError()
    {
    }

    public ApiError(int errorCode, int subCode, string? message)
    {
        ErrorCode = errorCode;
        SubCode = subCode;
        ErrorDescription = message;
    }

    [JsonPropertyName("c")]
    public int ErrorCode { get; set; }

    [JsonPropertyName("s")]
    public int SubCode { get; set; }

    [JsonPropertyName("m")]
    public string? ErrorDescription { get; set; }
}
