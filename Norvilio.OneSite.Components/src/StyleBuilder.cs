/*
 * Accumulates inline CSS declarations into one string. Each single-string piece is given a
 * trailing semicolon when it lacks one, so pieces can be concatenated without separators.
 */
namespace Norvilio.OneSite.Components;

internal class StyleBuilder
{
    private readonly System.Text.StringBuilder _styles;

    public StyleBuilder()
    {
        _styles = new System.Text.StringBuilder();
    }

    /// <summary>
    /// The argument is treated as a complete declaration: "color:red" becomes "color:red;", and
    /// "color:red;" is kept unchanged. An empty string becomes ";".
    /// </summary>
    public StyleBuilder(string style)
    {
        if (style.EndsWith(';'))
            _styles = new System.Text.StringBuilder(style);
        else
            _styles = new System.Text.StringBuilder(style + ";");
    }

    public StyleBuilder(string style, string value)
    {
        _styles = new System.Text.StringBuilder(style + ":" + value + ";");
    }

    /// <summary>
    /// The pair form always adds the separator itself, so Append("width", "10px") adds
    /// "width:10px;" without checking the value.
    /// </summary>
    public StyleBuilder Append(string style, string value)
    {
        _styles.Append($"{style}:{value};");
        return this;
    }

    public StyleBuilder Append(string style)
    {
        if (style.EndsWith(';'))
            _styles.Append(style);
        else
            _styles.Append($"{style};");
        return this;
    }

    public override string ToString()
    {
        return _styles.ToString();
    }

    /// <summary>
    /// These factories wrap the matching constructors, so a chain can start with Create and
    /// continue with Append.
    /// </summary>
    public static StyleBuilder Create(string style, string value) => new StyleBuilder(style, value);
    public static StyleBuilder Create(string style) => new StyleBuilder(style);
    public static StyleBuilder Create() => new StyleBuilder();
}
