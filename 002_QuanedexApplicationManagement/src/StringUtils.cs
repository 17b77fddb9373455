/*
 * Replaces every case-insensitive occurrence of a literal string, escaping the search text so
 * regex characters in it match themselves.
 */
using System;
using System.Text.RegularExpressions;

namespace Quanedex.ApplicationManagement;

internal static class StringUtils
{
    public static string ReplaceCaseInsensitive(string input, string search, string replacement)
    {
        return ReplaceCaseInsensitiveUsingRegex(input, search, replacement);
    }

    private static string ReplaceCaseInsensitiveUsingRegex(string input, string search, string replacement)
    {
        var escaped = Regex.Escape(search);
        // The replacement is not escaped, so '$' sequences in it act as substitutions.
        return Regex.Replace(input, escaped, replacement, RegexOptions.IgnoreCase);
    }
}
