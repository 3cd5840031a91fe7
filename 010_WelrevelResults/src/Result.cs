namespace Welrevel.Results;

public readonly struct Result<TError>: IResult<TError>
{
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
