/*
 * Handlers throw to handle an error, and return when they pass on it.
 */
namespace Welrevel.Extensions.Exceptions;

public interface IApiErrorHandler
{
    void Handle(ApiError error);
}
