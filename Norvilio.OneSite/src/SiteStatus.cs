/*
 * Byte-backed site lifecycle states, with Draft as the zero default.
 */
namespace Norvilio.OneSite;

public enum SiteStatus : byte
{
    Draft,
    
    Auditing,

    AuditRejected,
    
    Published,

    Disabled,

    Archived,
}
