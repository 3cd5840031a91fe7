/*
 * Holds shared string names for the identity code: the data-protection purpose, the share-code
 * cookie, sign-in form field names, the user type, device and client credential parameters, and
 * the app id.
 */
namespace Norvilio.Identity;

public static class AuthDefaults
{
    public const string DefaultProtectorPurpose = "auth";
    public const string DefaultShareCodeCookieName = "shareCode";

    public const string FormUserNameFieldName = "username";
    public const string FormPasswordFieldName = "password";
    public const string FormCodeFieldName = "code";

    public const string UserTypeName = "jyt_tt";

    public const string DeviceIdName = "device_id";
    public const string DeviceInfoName = "device_info";

    public const string ClientIdName = "client_id";
    public const string ClientSecretName = "client_secret";

    public const string AppIdName = "app-id";
}
