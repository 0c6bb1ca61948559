/*
 * Appends timestamped lines to a text file. Every write and the disposal take the same lock, so
 * lines from different threads do not interleave, and no write runs on a closed writer.
 */
using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Logging;

/// <summary>
/// Appends the log lines to a text file (e.g. the log of a publish)
/// </summary>
public class FileLogger : ILogger
{
    private readonly object synchronizationRoot = new();
    private StreamWriter writer;

    public FileLogger(string filePath)
    {
        // AutoFlush writes each line to the file at once.
        writer = new StreamWriter(filePath, append: true) { AutoFlush = true };
    }

    public void Info(string message)
    {
        WriteLine("INFO", message);
    }

    public void Error(string message)
    {
        WriteLine("ERROR", message);
    }

    public void Exception(Exception exception)
    {
        WriteLine("ERROR", exception?.ToString());
    }

    private void WriteLine(string level, string message)
    {
        lock (synchronizationRoot)
        {
            // After Dispose the writer is null, and lines are dropped silently. The "s" format
            // gives a sortable local time.
            writer?.WriteLine($"{DateTime.Now:s} [{level}] {message}");
        }
    }

    public void Dispose()
    {
        lock (synchronizationRoot)
        {
            writer?.Dispose();
            writer = null;
        }
    }
}
