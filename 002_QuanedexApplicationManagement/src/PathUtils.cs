/*
 * Compares file-system paths and tests file names for characters the platform forbids, both
 * through System.IO.Path helpers.
 */
using System;
using System.Text.RegularExpressions;

namespace Quanedex.ApplicationManagement;

public static class PathUtils
{
    private static readonly Regex BadFilenameRegex = new(@"[" + Regex.Escape(new string(System.IO.Path.GetInvalidFileNameChars())) + @"]");

    private static readonly char[] SeparatorChars = new[]
    {
        System.IO.Path.DirectorySeparatorChar,
        System.IO.Path.AltDirectorySeparatorChar
    };

    public static bool PathsEqualFast(string path1, string path2)
    {
        // Trailing separators are trimmed after GetFullPath, so C:\Tools\ equals c:\tools;
        // relative paths resolve against the current directory, and malformed input throws.
        return System.IO.Path.GetFullPath(path1).TrimEnd(SeparatorChars)
            .Equals(System.IO.Path.GetFullPath(path2).TrimEnd(SeparatorChars), StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool IsValidFileName(string name)
    {
        return !BadFilenameRegex.IsMatch(name);
    }
}
