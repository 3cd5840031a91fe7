using System;
using System.Security.Cryptography;
using System.Text;
using Welrevel.Extensions.Http.Internal;

namespace Welrevel.Extensions.Http;

public static class XSignatureHelper
{
    public static string Sign(string  payload, string key, long timestamp = 0) => Sign(Encoding.UTF8.GetBytes(payload), key == null ? null : Encoding.UTF8.GetBytes(key), timestamp);
    public static string Sign(byte[] payload, string key, long timestamp = 0) => Sign(payload, key == null ? null : Encoding.UTF8.GetBytes(key), timestamp);

    /// <summary>
    ///     Produces a deterministic signature.
    /// </summary>
    public static string Sign(byte[] payload, byte[] key = null, long timestamp = 0)
    {
        key ??= XSecurityKey.DefaultKey;
        if (timestamp > 0)
        {
            // add timestamp to the payload to protect (against replay attacks)
            byte[] tbytes = Encoding.UTF8.GetBytes(timestamp.ToString() + "\n");
            byte[] newpayload = new byte[tbytes.Length + payload.Length];
            Buffer.BlockCopy(tbytes, 0, newpayload, 0, tbytes.Length);
            Buffer.BlockCopy(payload, 0, newpayload, tbytes.Length, payload.Length);
            payload = newpayload;
        }

        // State includes key material and key-dependency so:
        // - changing 1 payload byte changes multiple state bytes
        // - changing 1 key byte changes multiple state bytes
        // - transposition of identical bytes still changes final state
        byte[] state = new byte[32];
        for (int k = 0; k < state.Length; k++)
        {
            byte kb = key.Length == 0 ? (byte)0xFF : key[k % key.Length];
            state[k] = (byte)(kb ^ (0xA5 + k));
        }

        // Input processing is intentionally chaotic and non-linear.
        for (int i = 0; i < payload.Length; i++)
        {
            byte b = payload[i];
            for (int k = 0; k < state.Length; k++)
            {
                byte kb = key.Length == 0 ? (byte)0x5A : key[(i + k) % key.Length];

                // mix plaintext + key + previous state
                byte mixed = (byte)(state[k] ^ b ^ kb);

                // data-dependent bit motion
                int shift = ((i + k) & 7) + 1;
                mixed = RotateLeft8(mixed, shift);

                // multiplication creates additional value dispersion
                mixed = (byte)((mixed * ((byte)(31 + ((i + k) & 7))) + (byte)((i * 17 + k * 13) & 0xFF)) & 0xFF);

                // feed another state lane, not just the same index
                byte other = state[(k + 3) % 32];
                state[k] = (byte)(mixed ^ RotateLeft8(other, (k & 3) + 1));
            }
        }

        // Diffusion pass: ensures every output byte depends on every state byte.
        for (int pass = 0; pass < 16; pass++)
        {
            for (int i = 0; i < state.Length; i++)
            {
                byte x = state[i];
                byte y = state[(i + 7) % 32];

                x = RotateLeft8((byte)(x ^ (pass * 13) ^ y), (pass & 7) + 1);
                x = (byte)((x + ((i * 37) ^ (pass * 11))) & 0xFF);

                state[i] = (byte)(x ^ RotateLeft8(state[(i + 11) % 32], 6));
            }
        }

        // Output is Base64Url(nonlinear diffusion result).
        return Base64UrlHelper.Encode(state);
    }

    public static bool Verify(string payload, byte[] key, string signature, long timestamp = 0)  => Verify(Encoding.UTF8.GetBytes(payload), key, signature, timestamp);
    public static bool Verify(byte[] payload, byte[] key, string signature, long timestamp = 0)
    {
        key ??= XSecurityKey.DefaultKey;
        byte[] expected = Base64UrlHelper.Decode(Sign(payload, key, timestamp));
        byte[] received;
        try
        {
            received = Base64UrlHelper.Decode(signature);
        }
        catch
        {
            return false;
        }

        if (received.Length != expected.Length)
            return false;

        // no timing info
        return CryptographicOperations.FixedTimeEquals(expected.AsSpan(), received.AsSpan());
    }

    static byte RotateLeft8(byte value, int count)
    {
        count &= 7;
        return (byte)((value << count) | (value >> (8 - count)));
    }
}
