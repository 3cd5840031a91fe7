/*
 * Omni API error that passes the fixed value 120 and the integer value of its OmniErrorCode on to
 * ApiException.
 */
using Welrevel.Extensions.Exceptions;

namespace Norvilio.Omni;

public class OmniException : ApiException
{
    public OmniException(OmniErrorCode errorCode, string? message = null, Exception? innerException = null)
        : base(120, (int)errorCode, message, innerException)
    {
    }
}
