using System.IO;

namespace JalsaBex.Common.IO;

public static class PathUtils
{
    /// <summary>Whether <paramref name="path"/> is <paramref name="folder"/> or lies below it.</summary>
    public static bool IsPathSubfolderOf(string path, string folder)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(folder))
            return false;

        // Trailing separators are trimmed and one added, so C:\Data and C:\Data\ match each other
        // but C:\Database does not match C:\Data. Case is ignored.
        var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The name with every character that a file name cannot hold replaced by '_'.</summary>
    public static string SanitizeFilename(string fileName)
    {
        // The fixed list adds the Windows-reserved characters, so names come out the same on
        // systems whose own list is shorter.
        var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();
        return new string(fileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
    }

    /// <summary>The name with every character that a file name cannot hold replaced, cut to <paramref name="maxLength"/> characters.</summary>
    public static string SanitizeFilename(string fileName, char replacement, int maxLength)
    {
        // Underscores already in the name are replaced as well.
        var sanitized = SanitizeFilename(fileName).Replace('_', replacement);
        // Cut after replacing, so the result never exceeds maxLength.
        return sanitized.Length > maxLength ? sanitized.Substring(0, maxLength) : sanitized;
    }
}
