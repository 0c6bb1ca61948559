/*
 * Carries one sheet through PDF printing: the sheet model is fixed at construction, and
 * SheetsPdfPrinter.PrintSheet fills PdfFilePath with the temp-folder path it prints to.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using JalsaBex.Common.WebAPI.Models.Model;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models
{
    public class PrintedSheetInfo : WithExceptionInfoBase
    {
        public SheetViewModel SheetViewModel { get; }
        public string PdfFilePath { get; set; }

        public bool HasInstanceRotation { get; set; }

        public PrintedSheetInfo(SheetViewModel sheetViewModel)
        {
            SheetViewModel = sheetViewModel;
        }
    }
}
