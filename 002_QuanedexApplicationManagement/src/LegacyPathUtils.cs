/*
 * Builds a Windows command line from single arguments, quoted so that the started program's
 * argument parser gets each item back unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Quanedex.ApplicationManagement;

public static class LegacyPathUtils
{
    public static string CombineArguments(IEnumerable<string> arguments)
    {
        return string.Join(" ", arguments.Select(QuoteArgument));
    }

    private static string QuoteArgument(string argument)
    {
        if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
        {
            return argument;
        }

        // Backslashes count only before a quote: doubled there, plus one to escape the quote.
        var sb = new StringBuilder("\"");
        var backslashes = 0;
        foreach (var c in argument)
        {
            if (c == '\\')
            {
                backslashes++;
                continue;
            }

            sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
            backslashes = 0;
        }

        return sb.Append('\\', backslashes * 2).Append('"').ToString();
    }
}
