/*
 * Exports the active Revit document to an IFC file and returns the warning messages collected
 * during the export. The export runs inside a transaction that is nested in a transaction group,
 * and the group is rolled back afterwards. This undoes any model changes the export made.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using JalsaBex.Common.Guards;
using Autodesk.Revit.UI.Events;
using Revit.IFC.Export.Exporter;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Utils;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public static class IfcExportHelpers
{
    public static IList<string> ExportDocument(UIApplication uiApplication, string path, string fileName, IfcExportConfiguration exportConfiguration, ElementId viewIdToExport, bool suppressWarningDialogs = false)
    {
        ThrowIf.Argument.IsNull(() => uiApplication);
        ThrowIf.Argument.IsNull(() => path);
        ThrowIf.Argument.IsNull(() => fileName);
        ThrowIf.Argument.IsNull(() => exportConfiguration);
        ThrowIf.Argument.IsNull(() => viewIdToExport);

        // The configuration is checked before any transaction starts, so rejecting an option
        // leaves the document untouched.
        if (exportConfiguration.StoreIFCGUID)
        {
            throw new IfcExporterException("The \"Store the IFC GUID in an element parameter after export\" option is not supported.");
        }

        if (exportConfiguration.ExportLinkedFiles)
        {
            throw new IfcExporterException("The \"Exported linked files as separate IFCs\" option is not supported");
        }

        // The SwapIfcExporterService scope covers the whole export and is disposed even when an
        // exception is thrown.
        using (new SwapIfcExporterService())
        {
            using TransactionGroup transactionGroup = new TransactionGroup(uiApplication.ActiveUIDocument.Document, "Group Export IFC");
            using Transaction transaction = new Transaction(uiApplication.ActiveUIDocument.Document, "Export IFC");

                transactionGroup.Start();

            IFCExportOptions exportOptions = new IFCExportOptions();

            IfcExportConfiguration ifcExportConfiguration = exportConfiguration;
            // ActiveViewId is -1 unless active-view geometry is used. If it is used, the value is
            // the view id, so a view id of 312 gives 312.
            ifcExportConfiguration.ActiveViewId = (!exportConfiguration.UseActiveViewGeometry) ? -1 : (int?)viewIdToExport?.Value ?? (-1);

            // ActiveViewId must be set before this call so that UpdateOptions can read it.
            exportConfiguration.UpdateOptions(exportOptions, viewIdToExport, uiApplication.ActiveUIDocument.Document);

            ClashSphereVisibilityHelper.DeleteAllSpheres(uiApplication);

            FailureHandlingOptions failureHandling = transaction.GetFailureHandlingOptions();
            failureHandling.SetClearAfterRollback(false);
            FailurePreprocessor failurePreprocessor = new(suppressWarningDialogs);
            failureHandling.SetFailuresPreprocessor(failurePreprocessor);
            transaction.SetFailureHandlingOptions(failureHandling);

            transaction.Start();

            // A false result throws before Commit and the group rollback are reached.
            if (!uiApplication.ActiveUIDocument.Document.Export(path, fileName, exportOptions))
            {
                throw new IfcExporterException("The export failed. Take a look at the Revit logs for more info.");
            }

            transaction.Commit();

            // Rolling back the group also undoes the transaction committed above.
            transactionGroup.RollBack();

            return failurePreprocessor.WarningMessages;
        }
    }
}
