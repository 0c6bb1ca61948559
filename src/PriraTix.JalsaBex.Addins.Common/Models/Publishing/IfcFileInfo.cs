using System.IO;

namespace PriraTix.JalsaBex.Addins.Common.Models.Publishing;

/// <summary>
/// The IFC file exported from a source model
/// </summary>
public class IfcFileInfo
{
    public PublishIfcSourceModel SourceModel { get; }

    /// <summary>
    /// Directory the IFC file is exported to
    /// </summary>
    public string IfcExportDirectory { get; }

    /// <summary>
    /// File name of the IFC file, with its extension
    /// </summary>
    public string IfcFileName { get; }

    public string IfcFileFullPath { get; }

    /// <summary>
    /// A new FileInfo on each read, so Exists and Length reflect the disk at the time of the call.
    /// </summary>
    public FileInfo IfcFile => new FileInfo(IfcFileFullPath);

    /// <param name="sourceModel">Source model the IFC file is exported from</param>
    /// <param name="ifcExportDirectory">Directory the IFC file is exported to</param>
    /// <param name="ifcFile">File name of the IFC file, or its full path</param>
    public IfcFileInfo(PublishIfcSourceModel sourceModel, string ifcExportDirectory, string ifcFile)
    {
        SourceModel = sourceModel;
        IfcExportDirectory = ifcExportDirectory;
        // A full path is kept as it is
        IfcFileFullPath = Path.Combine(ifcExportDirectory, ifcFile);
        // Example: ("C:\out", "a.ifc") gives "C:\out\a.ifc". A rooted ifcFile such as "D:\x\a.ifc"
        // replaces the directory, so the file need not lie in IfcExportDirectory. The name is
        // always taken from the combined path.
        IfcFileName = Path.GetFileName(IfcFileFullPath);
    }
}
