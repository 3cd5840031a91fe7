/*
 * Chaining helpers for both result shapes: AndThen runs a step that returns a result, Map wraps a
 * plain computed value, and Match reduces the result to one output. On failure, AndThen and Map
 * pass the source error through and never call the delegate.
 */
namespace Welrevel.Results;

public static class ResultExtensions
{
    /// <summary>
    /// The binder takes no argument because this result shape carries no value.
    /// </summary>
    public static Result<TNext, TError> AndThen<TError, TNext>(this Result<TError> source, Func<Result<TNext, TError>> binder) 
        => source.IsOk ? binder() : Result<TNext, TError>.Err(source.Error);

    public static TResult Match<TError, TResult>(
        this Result<TError> source,
        Func<TResult> onSuccess,
        Func<TError,TResult> onError) 
        => source.IsOk ? onSuccess() : onError(source.Error);

    public static Result<TNext, TError> Map<TError, TNext>(
        this Result<TError> source,
        Func<TNext> mapper) =>
        source.IsOk ? Result<TNext, TError>.Ok(mapper()) : Result<TNext, TError>.Err(source.Error);
    
    /// <summary>
    /// Example: Ok(2).AndThen(x =&gt; Ok(x * 10)) yields Ok(20), while an Err(e) source returns
    /// Err(e) without calling the binder.
    /// </summary>
    public static Result<TNext, TError> AndThen<TValue, TError, TNext>(this Result<TValue, TError> source, Func<TValue, Result<TNext, TError>> binder) 
        => source.IsOk ? binder(source.Value) : Result<TNext, TError>.Err(source.Error);

    public static TResult Match<TValue, TError, TResult>(
        this Result<TValue, TError> source,
        Func<TValue, TResult> onSuccess,
        Func<TError,TResult> onError) 
        => source.IsOk ? onSuccess(source.Value) : onError(source.Error);

    public static Result<TNext, TError> Map<TValue, TError, TNext>(
        this Result<TValue, TError> source,
        Func<TValue, TNext> mapper) =>
        source.IsOk ? Result<TNext, TError>.Ok(mapper(source.Value)) : Result<TNext, TError>.Err(source.Error);
}
