/*
 * Passes an error to each injected handler in order, so the first that throws decides the
 * exception; if all return, the error itself is thrown.
 */
using System.Diagnostics.CodeAnalysis;

namespace Welrevel.Extensions.Exceptions;

public class ApiErrorHandler : IApiErrorHandler
{
    private IEnumerable<IApiErrorHandler> handlers;
    public ApiErrorHandler(IEnumerable<IApiErrorHandler> handlers)
    {
        this.handlers = handlers;
    }

    [DoesNotReturn]
    public void Handle(ApiError error)
    {
        foreach (var handler in handlers)
        {
            handler.Handle(error);
        }

        error.Throw(); 
    }
}
