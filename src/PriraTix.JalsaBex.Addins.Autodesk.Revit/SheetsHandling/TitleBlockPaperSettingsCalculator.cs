/*
 * Maps a sheet's title block to paper settings for PDF printing. On construction it indexes all
 * title block instances by their SHEET_NUMBER value and caches the paper sizes of both the Windows
 * printer named by SheetsPdfPrinter and the Revit print manager. A title block's width and height
 * in feet are matched in either orientation against the Windows sizes, within 0.01 ft. The
 * matching Windows paper name is then looked up case-insensitively among Revit's sizes. If either
 * lookup fails, a custom size in hundredths of an inch is returned.
 */
using Autodesk.Revit.DB;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting;
using JalsaBex.Common.Guards;
using System.Drawing.Printing;
using PaperSize = System.Drawing.Printing.PaperSize;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.SheetsHandling;

public class TitleBlockPaperSettingsCalculator
{
    private readonly Document document;
    /// <summary>
    /// The null! fields are filled by Initialize during construction.
    /// </summary>
    private ILookup<string, FamilyInstance> titleBlocks = null!;
    /// <summary>
    /// Makes Initialize a no-op after its first run.
    /// </summary>
    private bool isInitialized;
    private List<PaperSize> windowsPaperSizes = null!;
    private List<global::Autodesk.Revit.DB.PaperSize> revitPaperSizes = null!;

    public TitleBlockPaperSettingsCalculator(Document document)
    {
        this.document = document;
        Initialize();
    }

    private void Initialize()
    {
        if (isInitialized) return;
        InitializeSheetsTitleBlocks();
        CachePaperSizes();

        isInitialized = true;
    }

    private void InitializeSheetsTitleBlocks()
    {
        // A sheet with several title blocks gets several entries, and an unknown sheet number
        // yields an empty sequence rather than an exception.
        titleBlocks = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_TitleBlocks).OfClass(typeof(FamilyInstance)).ToElements().Cast<FamilyInstance>().ToLookup(fi => fi.get_Parameter(BuiltInParameter.SHEET_NUMBER).AsString());
    }

    private void CachePaperSizes()
    {
        var printerName = SheetsPdfPrinter.GetPrinterName();
        var settings = new PrinterSettings { PrinterName = printerName };
        windowsPaperSizes = settings.PaperSizes.OfType<PaperSize>().ToList();
    
        var revitPrintManager = SheetsPdfPrinter.InitializeRevitPrintManager(document);
        
        revitPaperSizes = new List<global::Autodesk.Revit.DB.PaperSize>(revitPrintManager.PaperSizes.Size);
        using var paperSizeIterator = revitPrintManager.PaperSizes.ForwardIterator();
        while (paperSizeIterator.MoveNext())
            revitPaperSizes.Add((global::Autodesk.Revit.DB.PaperSize)paperSizeIterator.Current);
    }
    
    public PaperSettings? GetPaperSizeAndOrientationForSheet(ViewSheet sheet)
    {
        // Exactly one title block is required. Zero or several return null, which SheetUtils
        // treats as not eligible.
        var items = titleBlocks[sheet.SheetNumber].ToList();
        return items.Count == 1 ? GetTitleBlockPaperSizeAndOrientation(items.Single()) : null;
    }

    public PaperSettings? GetTitleBlockPaperSizeAndOrientation(FamilyInstance titleBlock)
    {
        ThrowIf.Argument.IsNull(() => titleBlock);
        // Has no effect once the constructor has run.
        Initialize();
        PaperSettings? titleBlockPageSettings = null;

        var sheetWidthAsFeet = titleBlock.get_Parameter(BuiltInParameter.SHEET_WIDTH).AsDouble();
        var sheetHeightAsFeet = titleBlock.get_Parameter(BuiltInParameter.SHEET_HEIGHT).AsDouble();
        // A square sheet counts as Portrait.
        var orientationType = sheetWidthAsFeet > sheetHeightAsFeet ? PageOrientationType.Landscape : PageOrientationType.Portrait;
        var suitablePaperSize = windowsPaperSizes.FirstOrDefault(ps => IsPaperSizeSuitableForSheet(ps, sheetWidthAsFeet, sheetHeightAsFeet));
        if (suitablePaperSize is not null)
        {
            var rawPaperSize = GetRevitPaperSizeByName(suitablePaperSize.PaperName);
            if (rawPaperSize is not null)
            {
                titleBlockPageSettings = new PaperSettings(rawPaperSize, orientationType);
            }
        }

        // Used when no Windows size matches or Revit has no size with that name. For example, a
        // 3.5 × 2 ft sheet becomes 4200 × 2400 hundredths of an inch, Landscape.
        titleBlockPageSettings ??= PaperSettings.CreateCustom(FeetToHundredthsOfAnInche(sheetWidthAsFeet), FeetToHundredthsOfAnInche(sheetHeightAsFeet), orientationType);

        return titleBlockPageSettings;
    }

    private static bool IsPaperSizeSuitableForSheet(PaperSize paperSize, double sheetWidth, double sheetHeight)
    {
        // Windows sizes are in hundredths of an inch. For example, Letter 850 × 1100 becomes 8.5 ×
        // 11 in, which is about 0.708 × 0.917 ft, the same unit as the title block parameters.
        var paperWidth = (paperSize.Width / 100.0) / 12.0;
        var paperHeight = (paperSize.Height / 100.0) / 12.0;

        return (AreDoublesEqual(paperWidth, sheetWidth) && AreDoublesEqual(paperHeight, sheetHeight)) ||
               (AreDoublesEqual(paperWidth, sheetHeight) && AreDoublesEqual(paperHeight, sheetWidth));
    }

    private static int FeetToHundredthsOfAnInche(double feets) => (int)Math.Round(feets * 12 * 100, 0);

    /// <summary>
    /// The default tolerance of 0.01 ft is about 0.12 inch.
    /// </summary>
    private static bool AreDoublesEqual(double d1, double d2, double tolerance = 0.01)
    {
        return Math.Abs(d1 - d2) < tolerance;
    }

    /// <summary>
    /// Can return null despite the null-forgiving operator. The caller checks for it.
    /// </summary>
    private global::Autodesk.Revit.DB.PaperSize GetRevitPaperSizeByName(string paperSizeName) =>
        revitPaperSizes.FirstOrDefault(rps => rps.Name.Equals(paperSizeName, StringComparison.InvariantCultureIgnoreCase))!;
}
