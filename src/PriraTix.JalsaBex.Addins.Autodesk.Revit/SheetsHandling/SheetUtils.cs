/*
 * Helpers that decide which sheets and views can be exported. GetAllSupportedSheets goes through
 * every sheet in sheet-number order and asks a shared TitleBlockPaperSettingsCalculator for each
 * sheet's paper settings. It keeps only printable, non-template sheets whose single title block
 * maps to a standard paper size. Custom sizes are excluded and can optionally raise one warning
 * box.
 */
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.Models;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;

public static class SheetUtils
{
    public static IList<SheetViewModel> GetAllSupportedSheets(Document document, bool showWarningOnCustomSheets = false)
    {
        var containsCustomSizeSheets = false;
        // Built once per call, so title blocks and paper sizes are collected once instead of once
        // per sheet.
        var paperSettingsCalculator = new TitleBlockPaperSettingsCalculator(document);
        var results = new List<SheetViewModel>();

        foreach (var sheet in new FilteredElementCollector(document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().OrderBy(s => s.SheetNumber).ToList())
        {
            if (IsSheetEligibleForExport(document, sheet, paperSettingsCalculator, out var paperSettings))
                results.Add(new SheetViewModel(sheet, paperSettings));
            else
                Console.WriteLine($"Sheet {sheet.SheetNumber} is not eligible for export");

            // paperSettings is null when the sheet failed the printable or template check, or when
            // it has zero or several title blocks. The flag is therefore set only by sheets whose
            // custom size caused their rejection.
            if (paperSettings is { IsCustom: true })
                containsCustomSizeSheets = true;
        }
        
        // Shown at most once, after all sheets have been checked.
        if (showWarningOnCustomSheets && containsCustomSizeSheets)
            MessageBox.Show(Resources.ContainsCustomSizeSheets);

        return results;
    }

    /// <summary>
    /// Templates and any view type outside these seven are rejected.
    /// </summary>
    public static bool IsViewSupported(View view)
    {
        if (view.IsTemplate) return false;
        return view.ViewType == ViewType.FloorPlan ||
               view.ViewType == ViewType.CeilingPlan ||
               view.ViewType == ViewType.Elevation ||
               view.ViewType == ViewType.Section ||
               view.ViewType == ViewType.EngineeringPlan ||
               view.ViewType == ViewType.AreaPlan ||
               view.ViewType == ViewType.Detail;    
    }
    
    public static FamilyInstance GetSheetTitleBlock(ViewSheet sheet)
    {
        // Scans every title block in the document and returns the first whose SHEET_NUMBER
        // matches, or null. Unlike the calculator, it accepts sheets that have several title
        // blocks.
        return new FilteredElementCollector(sheet.Document).OfCategory(BuiltInCategory.OST_TitleBlocks).OfClass(typeof(FamilyInstance)).ToElements().Cast<FamilyInstance>().FirstOrDefault(fi => fi.get_Parameter(BuiltInParameter.SHEET_NUMBER).AsString() == sheet.SheetNumber);
    }
    
    public static bool IsSheetEligibleForExport(Document document, ViewSheet sheet, TitleBlockPaperSettingsCalculator paperSettingsCalculator, out PaperSettings? paperSettings)
    {
        paperSettings = null;
        // Skips the title block lookup entirely for sheets that cannot be printed or are
        // templates.
        if (!sheet.CanBePrinted || sheet.IsTemplate)
            return false;

        return IsSheetTitleBlockCompatible(sheet, paperSettingsCalculator, out paperSettings);
    }
    
    private static bool IsSheetTitleBlockCompatible(ViewSheet sheet, TitleBlockPaperSettingsCalculator paperSettingsCalculator, out PaperSettings? paperSettings)
    {
        paperSettings = paperSettingsCalculator.GetPaperSizeAndOrientationForSheet(sheet);
        return paperSettings is not null && !paperSettings.IsCustom;
    }
}
