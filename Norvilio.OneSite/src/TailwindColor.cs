/*
 * Defines Tailwind-style colors as a family name, a shade number and a CSS value, with a fixed
 * palette plus White, Black and Transparent. Strings are turned into colors by Parse and
 * FindByVariable, which strip an optional var(...) wrapper and a --tw-color- or --color- prefix,
 * then match family and shade against the palette and the three extras. VariableName is the
 * reverse mapping. The JSON converter writes it, Parse reads it back, and
 * ColorUtil.IsDarkBackground searches Colors by it. Instances are immutable and shared through the
 * static fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Norvilio.OneSite;

/// <summary>
/// Routes System.Text.Json through TailwindColorJsonConverter, so a color is written and read as
/// its variable-name string, not as an object with fields.
/// </summary>
[JsonConverter(typeof(TailwindColorJsonConverter))]
public class TailwindColor(string family, int shade, string value)
{
    /// <summary>
    /// Family and Shade together form the key FindByVariable matches on. Transparent uses an empty
    /// family.
    /// </summary>
    public readonly string Family = family;
    /// <summary>
    /// Palette entries use 50–950. White uses 0 and Black uses 1000, which keeps both outside that
    /// range.
    /// </summary>
    public readonly int Shade = shade;
    /// <summary>
    /// The CSS color the entry stands for. Every palette entry holds an oklch() string with a
    /// percent lightness, which ColorUtil reads directly.
    /// </summary>
    public readonly string Value = value;
    /// <summary>
    /// Built on each access, so red 500 gives --tw-color-red-500. Transparent gives --tw-color--0
    /// because its family is empty, and FindByVariable still resolves that string: the prefix
    /// leaves "-0", which splits into "" and "0".
    /// </summary>
    public string VariableName => $"--tw-color-{Family}-{Shade}";

    public override string ToString()
    {
        // Shades outside 1–999 print the family alone: "white", "black", or an empty string for
        // Transparent. Palette entries print as, e.g., "red 500".
        if (Shade <= 0 || Shade >= 1000)
            return Family;
        return $"{Family} {Shade}";
    }

    /// <summary>
    /// Goes through Parse, so a blank or unrecognized string converts to null instead of throwing.
    /// </summary>
    public static implicit operator TailwindColor(string tailwindColor) => Parse(tailwindColor);

    /// <summary>
    /// Decided from the shade number alone, not from Value. Every 500–950 entry and Black count as
    /// dark; White and Transparent do not. Red 500 is dark here, while ColorUtil.IsDarkBackground
    /// reads its 63.7% lightness against the 0.6 default and says it is not.
    /// </summary>
    public bool IsDark() => Shade >= 500;

    /// <summary>
    /// An empty family is the marker. Among the defined instances only Transparent has one, but any
    /// instance built with an empty family also counts.
    /// </summary>
    public bool IsTransparent() => Family == string.Empty;

    #region Colors
    /// <summary>
    /// White is not in Colors. It is reached only through FindByVariable's extra candidates, as
    /// white-0.
    /// </summary>
    public static readonly TailwindColor White = new("white", 0, "#fff");
    /// <summary>
    /// Shade 1000 makes IsDark true and ToString print just "black". FindByVariable finds it as
    /// black-1000.
    /// </summary>
    public static readonly TailwindColor Black = new("black", 1000, "#000");
    /// <summary>
    /// Its Value is the CSS keyword that ColorUtil.IsDarkBackground short-circuits to not dark.
    /// </summary>
    public static readonly TailwindColor Transparent = new(string.Empty, 0, "transparent");
    /// <summary>
    /// The palette has 22 families, each with eleven shades: 50, 100 to 900 in steps of 100, and
    /// 950. No family and shade pair repeats, so FirstOrDefault lookups by that pair or by
    /// VariableName have one possible answer.
    /// </summary>
    public static readonly IReadOnlyList<TailwindColor> Colors =
    [
        // Red
    new("red", 50, "oklch(97.1% 0.013 17.38)"),
    new("red", 100, "oklch(93.6% 0.032 17.717)"),
    new("red", 200, "oklch(88.5% 0.062 18.334)"),
    new("red", 300, "oklch(80.8% 0.114 19.571)"),
    new("red", 400, "oklch(70.4% 0.191 22.216)"),
    new("red", 500, "oklch(63.7% 0.237 25.331)"),
    new("red", 600, "oklch(57.7% 0.245 27.325)"),
    new("red", 700, "oklch(50.5% 0.213 27.518)"),
    new("red", 800, "oklch(44.4% 0.177 26.899)"),
    new("red", 900, "oklch(39.6% 0.141 25.723)"),
    new("red", 950, "oklch(25.8% 0.092 26.042)"),
    // Orange
    new("orange", 50, "oklch(98% 0.016 73.684)"),
    new("orange", 100, "oklch(95.4% 0.038 75.164)"),
    new("orange", 200, "oklch(90.1% 0.076 70.697)"),
    new("orange", 300, "oklch(83.7% 0.128 66.29)"),
    new("orange", 400, "oklch(75% 0.183 55.934)"),
    new("orange", 500, "oklch(70.5% 0.213 47.604)"),
    new("orange", 600, "oklch(64.6% 0.222 41.116)"),
    new("orange", 700, "oklch(55.3% 0.195 38.402)"),
    new("orange", 800, "oklch(47% 0.157 37.304)"),
    new("orange", 900, "oklch(40.8% 0.123 38.172)"),
    new("orange", 950, "oklch(26.6% 0.079 36.259)"),
    // Amber
    new("amber", 50, "oklch(98.7% 0.022 95.277)"),
    new("amber", 100, "oklch(96.2% 0.059 95.617)"),
    new("amber", 200, "oklch(92.4% 0.12 95.746)"),
    new("amber", 300, "oklch(87.9% 0.169 91.605)"),
    new("amber", 400, "oklch(82.8% 0.189 84.429)"),
    new("amber", 500, "oklch(76.9% 0.188 70.08)"),
    new("amber", 600, "oklch(66.6% 0.179 58.318)"),
    new("amber", 700, "oklch(55.5% 0.163 48.998)"),
    new("amber", 800, "oklch(47.3% 0.137 46.201)"),
    new("amber", 900, "oklch(41.4% 0.112 45.904)"),
    new("amber", 950, "oklch(27.9% 0.077 45.635)"),
    // Yellow
    new("yellow", 50, "oklch(98.7% 0.026 102.212)"),
    new("yellow", 100, "oklch(97.3% 0.071 103.193)"),
    new("yellow", 200, "oklch(94.5% 0.129 101.54)"),
    new("yellow", 300, "oklch(90.5% 0.182 98.111)"),
    new("yellow", 400, "oklch(85.2% 0.199 91.936)"),
    new("yellow", 500, "oklch(79.5% 0.184 86.047)"),
    new("yellow", 600, "oklch(68.1% 0.162 75.834)"),
    new("yellow", 700, "oklch(55.4% 0.135 66.442)"),
    new("yellow", 800, "oklch(47.6% 0.114 61.907)"),
    new("yellow", 900, "oklch(42.1% 0.095 57.708)"),
    new("yellow", 950, "oklch(28.6% 0.066 53.813)"),
    // Lime
    new("lime", 50, "oklch(98.6% 0.031 120.757)"),
    new("lime", 100, "oklch(96.7% 0.067 122.328)"),
    new("lime", 200, "oklch(93.8% 0.127 124.321)"),
    new("lime", 300, "oklch(89.7% 0.196 126.665)"),
    new("lime", 400, "oklch(84.1% 0.238 128.85)"),
    new("lime", 500, "oklch(76.8% 0.233 130.85)"),
    new("lime", 600, "oklch(64.8% 0.2 131.684)"),
    new("lime", 700, "oklch(53.2% 0.157 131.589)"),
    new("lime", 800, "oklch(45.3% 0.124 130.933)"),
    new("lime", 900, "oklch(40.5% 0.101 131.063)"),
    new("lime", 950, "oklch(27.4% 0.072 132.109)"),
    // Green
    new("green", 50, "oklch(98.2% 0.018 155.826)"),
    new("green", 100, "oklch(96.2% 0.044 156.743)"),
    new("green", 200, "oklch(92.5% 0.084 155.995)"),
    new("green", 300, "oklch(87.1% 0.15 154.449)"),
    new("green", 400, "oklch(79.2% 0.209 151.711)"),
    new("green", 500, "oklch(72.3% 0.219 149.579)"),
    new("green", 600, "oklch(62.7% 0.194 149.214)"),
    new("green", 700, "oklch(52.7% 0.154 150.069)"),
    new("green", 800, "oklch(44.8% 0.119 151.328)"),
    new("green", 900, "oklch(39.3% 0.095 152.535)"),
    new("green", 950, "oklch(26.6% 0.065 152.934)"),
    // Emerald
    new("emerald", 50, "oklch(97.9% 0.021 166.113)"),
    new("emerald", 100, "oklch(95% 0.052 163.051)"),
    new("emerald", 200, "oklch(90.5% 0.093 164.15)"),
    new("emerald", 300, "oklch(84.5% 0.143 164.978)"),
    new("emerald", 400, "oklch(76.5% 0.177 163.223)"),
    new("emerald", 500, "oklch(69.6% 0.17 162.48)"),
    new("emerald", 600, "oklch(59.6% 0.145 163.225)"),
    new("emerald", 700, "oklch(50.8% 0.118 165.612)"),
    new("emerald", 800, "oklch(43.2% 0.095 166.913)"),
    new("emerald", 900, "oklch(37.8% 0.077 168.94)"),
    new("emerald", 950, "oklch(26.2% 0.051 172.552)"),
    // Teal
    new("teal", 50, "oklch(98.4% 0.014 180.72)"),
    new("teal", 100, "oklch(95.3% 0.051 180.801)"),
    new("teal", 200, "oklch(91% 0.096 180.426)"),
    new("teal", 300, "oklch(85.5% 0.138 181.071)"),
    new("teal", 400, "oklch(77.7% 0.152 181.912)"),
    new("teal", 500, "oklch(70.4% 0.14 182.503)"),
    new("teal", 600, "oklch(60% 0.118 184.704)"),
    new("teal", 700, "oklch(51.1% 0.096 186.391)"),
    new("teal", 800, "oklch(43.7% 0.078 188.216)"),
    new("teal", 900, "oklch(38.6% 0.063 188.416)"),
    new("teal", 950, "oklch(27.7% 0.046 192.524)"),
    // Cyan
    new("cyan", 50, "oklch(98.4% 0.019 200.873)"),
    new("cyan", 100, "oklch(95.6% 0.045 203.388)"),
    new("cyan", 200, "oklch(91.7% 0.08 205.041)"),
    new("cyan", 300, "oklch(86.5% 0.127 207.078)"),
    new("cyan", 400, "oklch(78.9% 0.154 211.53)"),
    new("cyan", 500, "oklch(71.5% 0.143 215.221)"),
    new("cyan", 600, "oklch(60.9% 0.126 221.723)"),
    new("cyan", 700, "oklch(52% 0.105 223.128)"),
    new("cyan", 800, "oklch(45% 0.085 224.283)"),
    new("cyan", 900, "oklch(39.8% 0.07 227.392)"),
    new("cyan", 950, "oklch(30.2% 0.056 229.695)"),
    // Sky
    new("sky", 50, "oklch(97.7% 0.013 236.62)"),
    new("sky", 100, "oklch(95.1% 0.026 236.824)"),
    new("sky", 200, "oklch(90.1% 0.058 230.902)"),
    new("sky", 300, "oklch(82.8% 0.111 230.318)"),
    new("sky", 400, "oklch(74.6% 0.16 232.661)"),
    new("sky", 500, "oklch(68.5% 0.169 237.323)"),
    new("sky", 600, "oklch(58.8% 0.158 241.966)"),
    new("sky", 700, "oklch(50% 0.134 242.749)"),
    new("sky", 800, "oklch(44.3% 0.11 240.79)"),
    new("sky", 900, "oklch(39.1% 0.09 240.876)"),
    new("sky", 950, "oklch(29.3% 0.066 243.157)"),
    // Blue
    new("blue", 50, "oklch(97% 0.014 254.604)"),
    new("blue", 100, "oklch(93.2% 0.032 255.585)"),
    new("blue", 200, "oklch(88.2% 0.059 254.128)"),
    new("blue", 300, "oklch(80.9% 0.105 251.813)"),
    new("blue", 400, "oklch(70.7% 0.165 254.624)"),
    new("blue", 500, "oklch(62.3% 0.214 259.815)"),
    new("blue", 600, "oklch(54.6% 0.245 262.881)"),
    new("blue", 700, "oklch(48.8% 0.243 264.376)"),
    new("blue", 800, "oklch(42.4% 0.199 265.638)"),
    new("blue", 900, "oklch(37.9% 0.146 265.522)"),
    new("blue", 950, "oklch(28.2% 0.091 267.935)"),
    // Indigo
    new("indigo", 50, "oklch(96.2% 0.018 272.314)"),
    new("indigo", 100, "oklch(93% 0.034 272.788)"),
    new("indigo", 200, "oklch(87% 0.065 274.039)"),
    new("indigo", 300, "oklch(78.5% 0.115 274.713)"),
    new("indigo", 400, "oklch(67.3% 0.182 276.935)"),
    new("indigo", 500, "oklch(58.5% 0.233 277.117)"),
    new("indigo", 600, "oklch(51.1% 0.262 276.966)"),
    new("indigo", 700, "oklch(45.7% 0.24 277.023)"),
    new("indigo", 800, "oklch(39.8% 0.195 277.366)"),
    new("indigo", 900, "oklch(35.9% 0.144 278.697)"),
    new("indigo", 950, "oklch(25.7% 0.09 281.288)"),
    // Violet
    new("violet", 50, "oklch(96.9% 0.016 293.756)"),
    new("violet", 100, "oklch(94.3% 0.029 294.588)"),
    new("violet", 200, "oklch(89.4% 0.057 293.283)"),
    new("violet", 300, "oklch(81.1% 0.111 293.571)"),
    new("violet", 400, "oklch(70.2% 0.183 293.541)"),
    new("violet", 500, "oklch(60.6% 0.25 292.717)"),
    new("violet", 600, "oklch(54.1% 0.281 293.009)"),
    new("violet", 700, "oklch(49.1% 0.27 292.581)"),
    new("violet", 800, "oklch(43.2% 0.232 292.759)"),
    new("violet", 900, "oklch(38% 0.189 293.745)"),
    new("violet", 950, "oklch(28.3% 0.141 291.089)"),
    // Purple
    new("purple", 50, "oklch(97.7% 0.014 308.299)"),
    new("purple", 100, "oklch(94.6% 0.033 307.174)"),
    new("purple", 200, "oklch(90.2% 0.063 306.703)"),
    new("purple", 300, "oklch(82.7% 0.119 306.383)"),
    new("purple", 400, "oklch(71.4% 0.203 305.504)"),
    new("purple", 500, "oklch(62.7% 0.265 303.9)"),
    new("purple", 600, "oklch(55.8% 0.288 302.321)"),
    new("purple", 700, "oklch(49.6% 0.265 301.924)"),
    new("purple", 800, "oklch(43.8% 0.218 303.724)"),
    new("purple", 900, "oklch(38.1% 0.176 304.987)"),
    new("purple", 950, "oklch(29.1% 0.149 302.717)"),
    // Fuchsia
    new("fuchsia", 50, "oklch(97.7% 0.017 320.058)"),
    new("fuchsia", 100, "oklch(95.2% 0.037 318.852)"),
    new("fuchsia", 200, "oklch(90.3% 0.076 319.62)"),
    new("fuchsia", 300, "oklch(83.3% 0.145 321.434)"),
    new("fuchsia", 400, "oklch(74% 0.238 322.16)"),
    new("fuchsia", 500, "oklch(66.7% 0.295 322.15)"),
    new("fuchsia", 600, "oklch(59.1% 0.293 322.896)"),
    new("fuchsia", 700, "oklch(51.8% 0.253 323.949)"),
    new("fuchsia", 800, "oklch(45.2% 0.211 324.591)"),
    new("fuchsia", 900, "oklch(40.1% 0.17 325.612)"),
    new("fuchsia", 950, "oklch(29.3% 0.136 325.661)"),
    // Pink
    new("pink", 50, "oklch(97.1% 0.014 343.198)"),
    new("pink", 100, "oklch(94.8% 0.028 342.258)"),
    new("pink", 200, "oklch(89.9% 0.061 343.231)"),
    new("pink", 300, "oklch(82.3% 0.12 346.018)"),
    new("pink", 400, "oklch(71.8% 0.202 349.761)"),
    new("pink", 500, "oklch(65.6% 0.241 354.308)"),
    new("pink", 600, "oklch(59.2% 0.249 0.584)"),
    new("pink", 700, "oklch(52.5% 0.223 3.958)"),
    new("pink", 800, "oklch(45.9% 0.187 3.815)"),
    new("pink", 900, "oklch(40.8% 0.153 2.432)"),
    new("pink", 950, "oklch(28.4% 0.109 3.907)"),
    // Rose
    new("rose", 50, "oklch(96.9% 0.015 12.422)"),
    new("rose", 100, "oklch(94.1% 0.03 12.58)"),
    new("rose", 200, "oklch(89.2% 0.058 10.001)"),
    new("rose", 300, "oklch(81% 0.117 11.638)"),
    new("rose", 400, "oklch(71.2% 0.194 13.428)"),
    new("rose", 500, "oklch(64.5% 0.246 16.439)"),
    new("rose", 600, "oklch(58.6% 0.253 17.585)"),
    new("rose", 700, "oklch(51.4% 0.222 16.935)"),
    new("rose", 800, "oklch(45.5% 0.188 13.697)"),
    new("rose", 900, "oklch(41% 0.159 10.272)"),
    new("rose", 950, "oklch(27.1% 0.105 12.094)"),
    // Slate
    new("slate", 50, "oklch(98.4% 0.003 247.858)"),
    new("slate", 100, "oklch(96.8% 0.007 247.896)"),
    new("slate", 200, "oklch(92.9% 0.013 255.508)"),
    new("slate", 300, "oklch(86.9% 0.022 252.894)"),
    new("slate", 400, "oklch(70.4% 0.04 256.788)"),
    new("slate", 500, "oklch(55.4% 0.046 257.417)"),
    new("slate", 600, "oklch(44.6% 0.043 257.281)"),
    new("slate", 700, "oklch(37.2% 0.044 257.287)"),
    new("slate", 800, "oklch(27.9% 0.041 260.031)"),
    new("slate", 900, "oklch(20.8% 0.042 265.755)"),
    new("slate", 950, "oklch(12.9% 0.042 264.695)"),
    // Gray
    new("gray", 50, "oklch(98.5% 0.002 247.839)"),
    new("gray", 100, "oklch(96.7% 0.003 264.542)"),
    new("gray", 200, "oklch(92.8% 0.006 264.531)"),
    new("gray", 300, "oklch(87.2% 0.01 258.338)"),
    new("gray", 400, "oklch(70.7% 0.022 261.325)"),
    new("gray", 500, "oklch(55.1% 0.027 264.364)"),
    new("gray", 600, "oklch(44.6% 0.03 256.802)"),
    new("gray", 700, "oklch(37.3% 0.034 259.733)"),
    new("gray", 800, "oklch(27.8% 0.033 256.848)"),
    new("gray", 900, "oklch(21% 0.034 264.665)"),
    new("gray", 950, "oklch(13% 0.028 261.692)"),
    // Zinc
    new("zinc", 50, "oklch(98.5% 0 0)"),
    new("zinc", 100, "oklch(96.7% 0.001 286.375)"),
    new("zinc", 200, "oklch(92% 0.004 286.32)"),
    new("zinc", 300, "oklch(87.1% 0.006 286.286)"),
    new("zinc", 400, "oklch(70.5% 0.015 286.067)"),
    new("zinc", 500, "oklch(55.2% 0.016 285.938)"),
    new("zinc", 600, "oklch(44.2% 0.017 285.786)"),
    new("zinc", 700, "oklch(37% 0.013 285.805)"),
    new("zinc", 800, "oklch(27.4% 0.006 286.033)"),
    new("zinc", 900, "oklch(21% 0.006 285.885)"),
    new("zinc", 950, "oklch(14.1% 0.005 285.823)"),
    // Neutral
    new("neutral", 50, "oklch(98.5% 0 0)"),
    new("neutral", 100, "oklch(97% 0 0)"),
    new("neutral", 200, "oklch(92.2% 0 0)"),
    new("neutral", 300, "oklch(87% 0 0)"),
    new("neutral", 400, "oklch(70.8% 0 0)"),
    new("neutral", 500, "oklch(55.6% 0 0)"),
    new("neutral", 600, "oklch(43.9% 0 0)"),
    new("neutral", 700, "oklch(37.1% 0 0)"),
    new("neutral", 800, "oklch(26.9% 0 0)"),
    new("neutral", 900, "oklch(20.5% 0 0)"),
    new("neutral", 950, "oklch(14.5% 0 0)"),
    // Stone
    new("stone", 50, "oklch(98.5% 0.001 106.423)"),
    new("stone", 100, "oklch(97% 0.001 106.424)"),
    new("stone", 200, "oklch(92.3% 0.003 48.717)"),
    new("stone", 300, "oklch(86.9% 0.005 56.366)"),
    new("stone", 400, "oklch(70.9% 0.01 56.259)"),
    new("stone", 500, "oklch(55.3% 0.013 58.071)"),
    new("stone", 600, "oklch(44.4% 0.011 73.639)"),
    new("stone", 700, "oklch(37.4% 0.01 67.558)"),
    new("stone", 800, "oklch(26.8% 0.007 34.298)"),
    new("stone", 900, "oklch(21.6% 0.006 56.043)"),
    new("stone", 950, "oklch(14.7% 0.004 49.25)"),
    ];
    #endregion Colors

    /// <summary>
    /// Accepts a bare family-shade key, or one prefixed with --tw-color- or --color-. Returns the
    /// matching entry from Colors, White, Black or Transparent, or null when nothing matches.
    /// </summary>
    internal static TailwindColor? FindByVariable(string colorVariable)
    {
        // The prefixes are removed in turn; 11 and 8 are their lengths. Once --tw-color- is gone,
        // the --color- check no longer matches the rest.
        if (colorVariable.StartsWith("--tw-color-"))
            colorVariable = colorVariable[11..];
        if (colorVariable.StartsWith("--color-"))
            colorVariable = colorVariable[8..];
        // Exactly two parts with an integer second part are required. Red-500 matches, while red,
        // red-500-x and red-abc all end in null.
        var arr = colorVariable.Split('-');
        if (arr.Length == 2 && int.TryParse(arr[1], out int shade))
        {
            string family = arr[0];
            // The three extras are appended after the palette, and FirstOrDefault takes the first
            // entry whose family and shade both match.
            var tailwindColor = Colors.Append(White).Append(Black).Append(Transparent).FirstOrDefault(c => c.Family == family && c.Shade == shade);
            if (tailwindColor != null)
                return tailwindColor;
        }
        return null;
    }

    /// <summary>
    /// Blank input gives null. A var(...) wrapper is stripped and its trimmed content is looked up
    /// first. So red-500, --color-red-500 and var(--tw-color-red-500) all resolve to red 500.
    /// </summary>
    public static TailwindColor? Parse(string? tailwindColor)
    {
        if (string.IsNullOrWhiteSpace(tailwindColor))
            return null;
        // EndsWith(')') makes the ^1 slice below drop only a closing parenthesis.
        if (tailwindColor.StartsWith("var(") && tailwindColor.EndsWith(')'))
        {
            var color = FindByVariable(tailwindColor[4..^1].Trim());
            if (color != null)
                return color;
        }
        // Reached for unwrapped input, and for a var(...) whose content matched nothing. In the
        // second case the string still ends in ")", so its shade part cannot parse as an integer
        // and the result is null.
        return FindByVariable(tailwindColor);
    }
}
