/*
 * Names the three grant type strings that fill AuthTokenRequest's grant_type field.
 */
namespace Norvilio.Identity;

public static class AuthGrantTypes
{
    public const string ClientCredentials = "client_credentials";
    public const string Password = "password";
    public const string VCode = "vcode";
}
