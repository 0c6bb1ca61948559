using System.Globalization;

namespace JalsaBex.Common.IO;

/// <summary>
/// Writes a size in bytes the way the windows show it: in the largest unit (B, KB, MB, GB, TB) that keeps the number at 1 or more.
/// </summary>
public static class FileSizeDisplayStringFormatter
{
    private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

    public static string Format(long bytes)
    {
        double size = bytes;
        var unit = 0;
        // Math.Abs lets negative sizes scale too; stops at TB. Example: 1536 bytes gives 1.5 KB.
        while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
        {
            size /= 1024;
            unit++;
        }

        // Bytes show whole; larger units show up to two decimals in the current culture.
        return string.Format(CultureInfo.CurrentCulture, unit == 0 ? "{0:0} {1}" : "{0:0.##} {1}", size, Units[unit]);
    }
}
