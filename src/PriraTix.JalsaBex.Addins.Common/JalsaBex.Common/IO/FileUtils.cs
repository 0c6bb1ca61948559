using System.IO;

namespace JalsaBex.Common.IO;

public static class FileUtils
{
    /// <summary>Deletes the file if it exists; returns false instead of throwing when it cannot.</summary>
    public static bool TryDelete(string path)
    {
        try
        {
            // A missing file counts as success.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            return true;
        }
        catch (IOException)
        {
            // Only IO and access errors become false; other exceptions still reach the caller.
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>Deletes the file if it exists.</summary>
    public static void DeleteIfExists(string path)
    {
        // Unlike TryDelete, every error reaches the caller.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
