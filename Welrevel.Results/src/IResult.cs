/*
 * Shared contract for both result structs: a success flag plus error.
 */
namespace Welrevel.Results;

public interface IResult<TError>
{
    bool IsOk { get; }
    TError Error { get; }
}
