/*
 * Builds a space-separated CSS class string step by step. It skips blank parts, and ToString
 * returns null instead of an empty string when nothing was added.
 */
using System;
using System.Text;

namespace Norvilio.OneSite.Components;

internal class ClassBuilder
{
    private readonly StringBuilder _sb;

    public ClassBuilder(string? @class = null)
    {
        _sb = new StringBuilder(@class);
    }

    public static ClassBuilder Create()
    {
        return new ClassBuilder(null);
    }

    public static ClassBuilder Create(string @class)
    {
        // Only this overload trims leading and trailing spaces; the constructor keeps the string
        // as given.
        return new ClassBuilder(@class?.Trim(' '));
    }

    public ClassBuilder Append(string @class)
    {
        if (string.IsNullOrWhiteSpace(@class))
            return this;

        // A part that already starts with a space brings its own separator, so no second space is
        // added. Trailing spaces are always removed.
        if (_sb.Length == 0 || @class.StartsWith(' '))
            _sb.Append(@class.TrimEnd(' '));
        else
            _sb.Append(" " + @class.TrimEnd(' '));

        return this;
    }

    public override string? ToString()
    {
        if (_sb.Length == 0)
            return null;

        return _sb.ToString();
    }
}
