using System.IO;

namespace JalsaBex.Common.IO;

public static class FolderUtils
{
    /// <summary>Deletes the folder (with its content when <paramref name="recursive"/>) if it exists; returns false instead of throwing when it cannot.</summary>
    public static bool TryDelete(string path, bool recursive)
    {
        try
        {
            // A missing folder counts as success. Without recursive, a folder that is not empty
            // throws IOException, which returns false.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }

            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }
}
