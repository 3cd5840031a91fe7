/*
 * Encrypts and decrypts strings by XORing each byte with a keystream built from the key, a 32-byte
 * derived block and a random 16-byte IV. The output is Base64Url text of the IV followed by the
 * body. Decrypt repeats the exact keystream steps of Encrypt, so the two must change together. A
 * null key in any overload falls back to XSecurityKey.DefaultKey.
 */
using System.Security.Cryptography;
using System.Text;

using Welrevel.Extensions.Http.Internal;

namespace Welrevel.Extensions.Http;

// 加密解密

/// <summary>
/// 故弄玄虚的加密解密帮助类
/// </summary>
public class XEncryptHelper
{
    /// <summary>
    /// 解密
    /// </summary>
    public static string? Decrypt(string? s)
    {
        return Decrypt(s, (byte[])null!);
    }


    /// <summary>
    /// 加密
    /// </summary>
    public static string? Encrypt(string? s)
    {
        return Encrypt(s, (byte[])null!);
    }

    /// <summary>
    /// 加密
    /// </summary>
    public static string? Encrypt(string? s, string? key)
    {
        return Encrypt(s, key is null ? null : Encoding.UTF8.GetBytes(key));
    }

    /// <summary>
    /// 加密
    /// </summary>
    public static string? Encrypt(string? s, byte[]? key)
    {
        key ??= XSecurityKey.DefaultKey;
        var plain = Encoding.UTF8.GetBytes(s!);

        // 派生密钥流
        var keyStream = DeriveKeyStream(key, 32);

        // 随机 IV (nonce)
        var iv = new byte[16];
        RandomNumberGenerator.Fill(iv);

        // 逐字节加密（简自定义算法）
        var outBytes = new byte[plain.Length];
        for (int i = 0; i < plain.Length; i++)
        {
            byte ks = keyStream[i % keyStream.Length];
            // 掺入 key 和 IV，打散相关性
            ks = RotateLeft8((byte)(ks ^ key[i % key.Length]), (i & 7) + 1);
            ks = (byte)((ks + iv[i % iv.Length]) & 0xFF);
            // XOR keeps the output the same length as the UTF-8 input.
            outBytes[i] = (byte)(plain[i] ^ ks);
        }
        var result = new byte[iv.Length + outBytes.Length];
        Buffer.BlockCopy(iv, 0, result, 0, iv.Length);
        Buffer.BlockCopy(outBytes, 0, result, iv.Length, outBytes.Length);
        return Base64UrlHelper.Encode(result);
    }

    /// <summary>
    /// 解密
    /// </summary>
    public static string? Decrypt(string? s, string? key)
    {
        return Decrypt(s, key is null ? null : Encoding.UTF8.GetBytes(key));
    }

    /// <summary>
    /// 解密
    /// </summary>
    /// <exception cref="ArgumentException"></exception>
    public static string? Decrypt(string? s, byte[]? keyBytes)
    {
        keyBytes ??= XSecurityKey.DefaultKey;
        var cipher = Base64UrlHelper.Decode(s!);

        // Exactly 16 bytes is a valid empty body and decrypts to an empty string.
        if (cipher.Length < 16) throw new ArgumentException("Invalid cipher text", nameof(s));

        // 拆分 IV 和正文
        var iv = new byte[16];
        Buffer.BlockCopy(cipher, 0, iv, 0, iv.Length);
        var bodyLen = cipher.Length - iv.Length;
        var body = new byte[bodyLen];
        Buffer.BlockCopy(cipher, iv.Length, body, 0, bodyLen);

        // 派生密钥流
        var keyStream = DeriveKeyStream(keyBytes, 32);

        // 逐字节解密（自定义算法）
        var plain = new byte[bodyLen];
        for (int i = 0; i < bodyLen; i++)
        {
            byte ks = keyStream[i % keyStream.Length];
            ks = RotateLeft8((byte)(ks ^ keyBytes[i % keyBytes.Length]), (i & 7) + 1);
            ks = (byte)((ks + iv[i % iv.Length]) & 0xFF);
            // XOR with the same keystream byte undoes Encrypt's step.
            plain[i] = (byte)(body[i] ^ ks);
        }
        return Encoding.UTF8.GetString(plain);
    }

    // === 自定义简易派生算法（自认为复杂一些，别问为什么）：SBox + 轮转 + XOR ===
    static byte[] DeriveKeyStream(byte[] keyBytes, int len)
    {
        var outBytes = new byte[len];
        for (int i = 0; i < len; i++)
        {
            // An empty key uses a fixed byte instead of indexing into the key.
            byte b = keyBytes.Length == 0 ? (byte)0xA5 : keyBytes[i % keyBytes.Length];
            int idx = (b + ((i * 37) & 0xFF)) & 0xFF;

            // 轮转+替代，形成简易 "下标"
            int rot = (i & 3) + 1; // 1..4
            int t = ((b << rot) | (b >> (8 - rot))) & 0xFF;
            t = (t ^ idx) & 0xFF;

            // 再打散
            t = (t * (31 + (i & 7))) & 0xFF;

            outBytes[i] = (byte)t;
        }
        return outBytes;
    }

    static byte RotateLeft8(byte v, int count)
    {
        // Counts of 8 or more wrap, so the count 8 reached at i = 7 means no rotation.
        count &= 7;
        return (byte)(((v << count) | (v >> (8 - count))) & 0xFF);
    }

}
