/*
 * Holds the key bytes that XSignatureHelper's Sign and Verify fall back to when passed a null key.
 */
using System.Text;
using Welrevel.Extensions.Http;

namespace Welrevel.Extensions.Http.Internal;

static class XSecurityKey
{
    public static readonly byte[] DefaultKey = Encoding.UTF8.GetBytes("DEFAULT_SIGNING_KEY_PLACEHOLDER");
}
