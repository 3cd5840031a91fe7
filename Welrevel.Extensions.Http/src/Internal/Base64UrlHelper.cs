using System;

namespace Welrevel.Extensions.Http.Internal;

/// <summary>
/// Provides utility methods for encoding and decoding data using the URL-safe Base64 format.
/// </summary>
/// <remarks>URL-safe Base64 is a variant of Base64 encoding that replaces certain characters to make the output
/// safe for use in URLs and filenames. Specifically, '+' is replaced with '-', '/' with '_', and padding characters are
/// omitted. This format is commonly used in web applications and APIs to avoid issues with special characters in
/// URLs.</remarks>
static class Base64UrlHelper
{
    /// <summary>
    /// Encodes the specified bytes as a URL-safe Base64 string.
    /// </summary>
    /// <param name="bytes">The bytes to encode.</param>
    /// <returns>A URL-safe Base64 string with '+' replaced by '-', '/' replaced by '_', and padding characters ('=') removed.</returns>
    public static string Encode(byte[] bytes) => Convert.ToBase64String(bytes)
        .Replace("+", "-")
        .Replace("/", "_")
        .Replace("=", "");

    /// <summary>
    /// Decodes a Base64URL-encoded string and returns the corresponding byte array.
    /// </summary>
    /// <remarks>This method supports Base64URL encoding, which uses URL- and filename-safe characters ('-'
    /// and '_' instead of '+' and '/') and omits padding. The method automatically handles missing padding characters by
    /// appending them as needed during decoding.</remarks>
    /// <param name="s">The Base64URL-encoded string to decode. The string can use '-' and '_' in place of '+' and '/', and may omit
    /// trailing '=' padding characters.</param>
    /// <returns>A byte array containing the decoded data.</returns>
    public static byte[] Decode(string s)
    {
        var t = s
            .Replace("-", "+")
            .Replace("_", "/");

        while (t.Length % 4 != 0)
            t += "=";

        return Convert.FromBase64String(t);
    }
}
