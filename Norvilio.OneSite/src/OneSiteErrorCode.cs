/*
 * Int error codes with explicit values 2 and 3, so reordering members leaves them unchanged.
 */
namespace Norvilio.OneSite;

public enum OneSiteErrorCode : int
{
    SitePathInvalid = 2,
    SitePathAreadyExists = 3,
}
