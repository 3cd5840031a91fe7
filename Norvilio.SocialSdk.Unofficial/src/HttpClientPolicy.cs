/*
 * Declares a public class with no members, state or behaviour.
 */
using System.Net.Http;

namespace Norvilio.SocialSdk.Unofficial
{
    public class HttpClientPolicy
    {
    }
}
