/*
 * Contract for an error with a settable code and an optional description.
 */
using System.Text.Json.Serialization;

namespace Welrevel.Extensions.Exceptions;

public interface IApiError
{
    int ErrorCode { get; set; }
    string? ErrorDescription { get; set; }
}
