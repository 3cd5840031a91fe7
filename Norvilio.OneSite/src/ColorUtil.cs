/*
 * Reduces a CSS color string to a brightness value in 0–1 and decides from it whether a background
 * is dark. CalculateLuminance and IsDarkBackground first try to read the lightness straight from
 * an oklch() string. Any other input goes through ParseColor to 8-bit RGB channels, which are
 * linearized and weighted into relative luminance. IsDarkBackground also resolves var(...)
 * references through TailwindColor.Colors to their oklch values before measuring. Input is trimmed
 * and lowercased before every regex match.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Norvilio.OneSite;

/// <summary>
/// 色值处理工具类
/// </summary>
public static partial class ColorUtil
{
    // 亮度阈值（自定义阈值：低于该值判定为暗背景，需设置浅色字体）
    public const double DefaultLuminanceThreshold = 0.6;

    /// <summary>
    /// Accepts #rgb, #rrggbb, rgb(r, g, b) and rgba(r, g, b, a) and returns opaque channels. The
    /// background parameters matter only for rgba, where the color is blended over them (white by
    /// default). Null, blank or unmatched input, including oklch strings, throws ArgumentException.
    /// </summary>
    public static (byte R, byte G, byte B) ParseColor(string colorStr, byte backgroundR = 0xFF, byte backgroundG = 0xFF, byte backgroundB = 0xFF)
    {
        if (string.IsNullOrWhiteSpace(colorStr))
            throw new ArgumentException("色值不能为空", nameof(colorStr));

        // 去除首尾空格和转小写，统一格式
        colorStr = colorStr.Trim().ToLower();

        // 处理 Hex 格式
        var hexMatch = RgbHexRegex().Match(colorStr);
        if (hexMatch.Success)
        {
            var hexValue = hexMatch.Groups[1].Value;
            // 支持 3 位短缩写（如 #fff → #ffffff）
            int r, g, b;
            if (hexValue.Length == 3)
            {
                // Each short digit is doubled before parsing, so #abc gives aa, bb, cc = 170, 187,
                // 204.
                r = Convert.ToInt32("" + hexValue[0] + hexValue[0], 16);
                g = Convert.ToInt32("" + hexValue[1] + hexValue[1], 16);
                b = Convert.ToInt32("" + hexValue[2] + hexValue[2], 16);
            }
            else
            {
                r = Convert.ToInt32(hexValue.Substring(0, 2), 16);
                g = Convert.ToInt32(hexValue.Substring(2, 2), 16);
                b = Convert.ToInt32(hexValue.Substring(4, 2), 16);
            }
            return (ClampByte(r), ClampByte(g), ClampByte(b));
        }

        // 处理 RGB 格式
        var rgbMatch = RgbFunctionRegex().Match(colorStr);
        if (rgbMatch.Success)
        {
            var r = int.Parse(rgbMatch.Groups[1].Value);
            var g = int.Parse(rgbMatch.Groups[2].Value);
            var b = int.Parse(rgbMatch.Groups[3].Value);
            // The rgb() components are unbounded digit runs, so rgb(300, 0, 0) is clamped to (255,
            // 0, 0) here instead of failing.
            return (ClampByte(r), ClampByte(g), ClampByte(b));
        }

        // 处理 RGBA 格式（透明混合背景色）
        var rgbaMatch = RgbaFunctionRegex().Match(colorStr);
        if (rgbaMatch.Success)
        {
            var r = int.Parse(rgbaMatch.Groups[1].Value);
            var g = int.Parse(rgbaMatch.Groups[2].Value);
            var b = int.Parse(rgbaMatch.Groups[3].Value);
            var a = double.Parse(rgbaMatch.Groups[4].Value, CultureInfo.InvariantCulture);
            a = Math.Clamp(a, 0, 1);

            // 混合公式：实际色 = 前景色 * a + 背景色 * (1 - a)
            var finalR = (byte)Math.Round(r * a + backgroundR * (1 - a));
            var finalG = (byte)Math.Round(g * a + backgroundG * (1 - a));
            var finalB = (byte)Math.Round(b * a + backgroundB * (1 - a));
            return (finalR, finalG, finalB);
        }

        throw new ArgumentException($"无效的色值格式：{colorStr}", nameof(colorStr));
    }

    /// <summary>
    /// 计算亮度，优先按 oklch 的亮度值，否则按 RGB 公式计算
    /// </summary>
    public static double CalculateLuminance(string colorStr)
    {
        // oklch() is checked first because ParseColor does not accept it and would throw.
        if (TryParseOklchLuminance(colorStr, out var oklchLuminance))
            return oklchLuminance;

        return CalculateRgbLuminance(colorStr);
    }

    /// <summary>
    /// 按 RGB 公式计算亮度，适用于解析出的直接色值
    /// </summary>
    private static double CalculateRgbLuminance(string colorStr)
    {
        var (r, g, b) = ParseColor(colorStr, backgroundB: 0xFF);
        var rr = NormalizeColorChannel(r);
        var gg = NormalizeColorChannel(g);
        var bb = NormalizeColorChannel(b);

        // The weights sum to 1, so white gives 1.0 and black gives 0.
        return 0.2126 * rr + 0.7152 * gg + 0.0722 * bb;
    }

    /// <summary>
    /// 判定背景色是否为深色（暗背景）
    /// </summary>
    public static bool IsDarkBackground(string bgColorStr, double threshold = DefaultLuminanceThreshold)
    {
        // This exact match on the raw string runs before the threshold check, so "transparent"
        // returns false whatever threshold is passed.
        if (bgColorStr == "transparent")
            return false;
        if (threshold < 0 || threshold > 1)
            throw new ArgumentOutOfRangeException(nameof(threshold), "阈值必须在 0-1 之间");
        // var: 映射
        if (bgColorStr.StartsWith("var("))
        {
            // Drops "var(" and the last character, so var(--tw-color-red-600) becomes
            // --tw-color-red-600. That must equal a VariableName in Colors, or an
            // ArgumentException is thrown.
            bgColorStr = bgColorStr[4..^1];
            var tailwindColor = TailwindColor.Colors.FirstOrDefault(x => x.VariableName == bgColorStr)
                ?? throw new ArgumentException($"无效的色值格式：{bgColorStr}", nameof(bgColorStr));
            bgColorStr = tailwindColor.Value;
        }

        // Example: red-600 is oklch(57.7% ...), giving 0.577, which is dark under the default 0.6.
        // Red-500 at 0.637 is not dark.
        return TryParseOklchLuminance(bgColorStr, out var luminance) ? luminance < threshold : CalculateRgbLuminance(bgColorStr) < threshold;
    }

    private static bool TryParseOklchLuminance(string colorStr, out double luminance)
    {
        luminance = 0;
        if (string.IsNullOrWhiteSpace(colorStr))
            return false;

        colorStr = colorStr.Trim().ToLower();
        var oklchMatch = OklchRegex().Match(colorStr);

        if (!oklchMatch.Success)
            return false;

        // [0-9.]+ also matches strings like 1.2.3; they fail here, and the method then reports no
        // oklch value.
        if (!double.TryParse(oklchMatch.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var rawL))
            return false;

        var isPercent = !string.IsNullOrEmpty(oklchMatch.Groups[2].Value);
        // A percentage is scaled (63.7% → 0.637) and a bare number is taken as already in 0–1.
        // Both are clamped, so 1.5 gives 1.
        luminance = isPercent ? Math.Clamp(rawL / 100, 0, 1) : Math.Clamp(rawL, 0, 1);
        return true;
    }

    /// <summary>
    /// 标准化颜色通道值
    /// </summary>
    private static double NormalizeColorChannel(byte value)
    {
        var normalized = value / 255.0;
        // Undoes sRGB gamma: small values are divided linearly and the rest are raised to 2.4,
        // e.g. 128 → 0.502 → about 0.216.
        return normalized <= 0.03928 ? normalized / 12.92 : Math.Pow((normalized + 0.055) / 1.055, 2.4);
    }

    /// <summary>
    /// 值强制约束在 0-255 之间（避免抛出异常）
    /// </summary>
    private static byte ClampByte(int value)
    {
        // 限制在 0-255 范围内（超出则取边界值）
        return (byte)Math.Clamp(value, 0, 255);
    }

    #region 正则表达式（源生成器）
    /// <summary>
    /// 匹配 3/6 位 Hex 色值（#fff 或 #ffffff）
    /// </summary>
    [GeneratedRegex("^#([0-9a-f]{3}|[0-9a-f]{6})$")]
    private static partial Regex RgbHexRegex();

    /// <summary>
    /// 匹配 rgb() 函数格式（rgb(255,0,0)）
    /// </summary>
    [GeneratedRegex(@"^rgb\((\d+),\s*(\d+),\s*(\d+)\)$")]
    private static partial Regex RgbFunctionRegex();

    /// <summary>
    /// 匹配 rgba() 函数格式（rgba(255,0,0,0.5)）
    /// </summary>
    [GeneratedRegex(@"^rgba\((\d+),\s*(\d+),\s*(\d+),\s*(\d+(?:\.\d+)?)\)$")]
    private static partial Regex RgbaFunctionRegex();

    [GeneratedRegex(@"^oklch\s*\(\s*([0-9.]+)(%?)\s+([0-9.]+)\s+([0-9.]+)\s*\)$")]
    private static partial Regex OklchRegex();
    #endregion
}
