/*
 * Adds an optional application id to the shared HTTP client options.
 */
using Norvilio.Identity;

namespace Norvilio.Identity;

public class IdentityClientOptions : HttpClientOptions
{
    public long? AppId { get; set; }
}
