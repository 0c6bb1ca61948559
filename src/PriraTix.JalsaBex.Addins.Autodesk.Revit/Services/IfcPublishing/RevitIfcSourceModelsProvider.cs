/*
 * Provides the single IFC source model for publishing: the active Revit document, resolved through
 * the IoC container, paired with a default export file name. The list is built on the first
 * request and cached on the instance, so later calls return the same document even if another
 * document has become active. The name comes from the workshared central path when that path is
 * usable, otherwise from the document's own path, and falls back to "model.ifc".
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models.Publishing;
using PriraTix.JalsaBex.Addins.Common.Services;
using Unity;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Services.IfcPublishing;

public class RevitIfcSourceModelsProvider : IPublishIfcSourceModelsProvider
{
    private IReadOnlyCollection<PublishIfcSourceModel> cachedResults;

    public IReadOnlyCollection<PublishIfcSourceModel> GetAllSourceModels()
    {
        return cachedResults ?? RetrieveSourceModels();
    }

    private IReadOnlyCollection<PublishIfcSourceModel> RetrieveSourceModels()
    {
        var uiApp = IocContainer.Instance.Resolve<UIApplication>();
        var activeDocument = uiApp.ActiveUIDocument.Document;
        var ifcSourceModel = new PublishIfcSourceModel(GetDefaultIfcExportFilename(activeDocument), activeDocument);

        cachedResults = new List<PublishIfcSourceModel> { ifcSourceModel };
        return cachedResults;
    }

    private static string GetDefaultIfcExportFilename(Document activeDocument)
    {
        // Initialized before the try so the catch can compare it with PathName.
        var centralModelPath = string.Empty;
        string fileName;
        try
        {
            centralModelPath = GetWorksharedDocumentPath(activeDocument);

            //Sometimes GetWorksharedDocumentPath returns invalid filenames, like "Filename*123", where * and 123 are invalid chars. In case those chars exists, let's use the filename instead.
            var invalidPathChars = Path.GetInvalidPathChars();
            if (string.IsNullOrWhiteSpace(centralModelPath) ||
                centralModelPath.Any(chr => invalidPathChars.Contains(chr)))
            {
                // Non-workshared documents reach this line too, because GetWorksharedDocumentPath
                // returns null for them. For example, a local file Tower.rvt gives "Tower.ifc".
                centralModelPath = activeDocument.PathName;
            }

            fileName = Path.GetFileNameWithoutExtension(centralModelPath);
        }
        catch (Exception)
        {
            //If central model cannot be read (Move To Central while in progress), we can take the filepath from the currently open model
            if (centralModelPath != activeDocument.PathName)
            {
                try
                {
                    fileName = Path.GetFileNameWithoutExtension(activeDocument.PathName);
                }
                catch (Exception)
                {
                    fileName = string.Empty;
                }
            }
            else
            {
                fileName = string.Empty;
            }
        }

        // An empty result, for example from a document that has never been saved and so has an
        // empty PathName, becomes "model.ifc".
        if (string.IsNullOrWhiteSpace(fileName))
            fileName = "model";

        return $"{fileName}.ifc";
    }

    /// <summary>
    /// Returns null when the document is not workshared or has no central path.
    /// </summary>
    private static string GetWorksharedDocumentPath(Document document)
    {
        string? result = null;

        if (document.IsWorkshared)
        {
            var centralPath = document.GetWorksharingCentralModelPath();

            if (centralPath is not null)
            {
                result = ModelPathUtils.ConvertModelPathToUserVisiblePath(centralPath);
            }
        }

        return result;
    }
}
