/*
 * Immutable result structs holding either success or an error, with the two-parameter form also
 * holding a value. The constructors are private, so results are made only through Ok, Err or the
 * implicit conversions, which set IsOk to match.
 */
namespace Welrevel.Results;

public readonly struct Result<TError>: IResult<TError>
{
    /// <summary>
    /// Error is default here, so read Error only when IsOk is false; a default-constructed struct
    /// also has IsOk false.
    /// </summary>
    public static readonly Result<TError> Ok = new(true, default!);
    public bool IsOk { get; }
    public TError Error { get; }

    private Result(bool isSuccess, TError error)
    {
        IsOk = isSuccess;
        Error = error;
    }

    public static implicit operator Result<TError>(TError error) => Err(error);

    public static Result<TError> Err(TError error) => new(false, error);
}

public readonly struct Result<TValue, TError> : IResult<TError>
{
    public bool IsOk { get; }
    public TValue Value { get; }
    public TError Error { get; }

    private Result(bool isOk, TValue value, TError error)
    {
        IsOk = isOk;
        Value = value;
        Error = error;
    }

    /// <summary>
    /// Lets a bare value or error be returned where a result is expected.
    /// </summary>
    public static implicit operator Result<TValue, TError>(TValue value) => Ok(value);

    public static implicit operator Result<TValue, TError>(TError error) => Err(error);

    public static Result<TValue, TError> Ok(TValue value) => new(true, value, default!);

    public static Result<TValue, TError> Err(TError error) => new(false, default!, error);
}
