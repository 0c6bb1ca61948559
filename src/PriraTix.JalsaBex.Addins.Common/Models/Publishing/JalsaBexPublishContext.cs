using PriraTix.JalsaBex.Addins.Common.Logging;

namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

/// <summary>
/// Output directory and log of one publish
/// </summary>
public class JalsaBexPublishContext : IDisposable
{
    /// <summary>
    /// Directory the files to publish are exported to
    /// </summary>
    public string OutputDirectory { get; set; }

    public string LogFilePath { get; set; }

    public ILogger Logger { get; set; }

    public void LogIfcExportError(IfcPublishResult publishResult)
    {
        // A result without an item logs an empty file name.
        LogIfcExportError(publishResult.Item?.IfcFileInfo, publishResult.Exception);
    }

    public void LogIfcExportError(IfcFileInfo ifcFileInfo, Exception exception)
    {
        // Logger must be set here; only Dispose checks it for null.
        Logger.Error($"Ifc file {ifcFileInfo?.IfcFileName}: could not be published");
        if (exception != null)
        {
            Logger.Exception(exception);
        }
    }

    public void Dispose()
    {
        // The context owns its logger. Disposing it releases the log, for example closing a
        // FileLogger's file.
        Logger?.Dispose();
    }
}
