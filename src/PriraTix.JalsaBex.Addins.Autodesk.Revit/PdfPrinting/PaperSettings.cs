using Autodesk.Revit.DB;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting;

/// <summary>
/// The paper a sheet prints on: one of the printer's paper sizes, or a custom size (hundredths of an inch) that the printer does not offer.
/// </summary>
public class PaperSettings
{
    /// <summary>
    /// A null PaperSize passed here also makes the settings count as custom.
    /// </summary>
    public PaperSettings(PaperSize paperSize, PageOrientationType orientation)
    {
        PaperSize = paperSize;
        Orientation = orientation;
    }

    private PaperSettings(int width, int height, PageOrientationType orientation)
    {
        Width = width;
        Height = height;
        Orientation = orientation;
    }

    /// <summary>
    /// Custom sizes leave PaperSize null, which is what IsCustom tests. Width and Height stay 0 for
    /// printer sizes.
    /// </summary>
    public static PaperSettings CreateCustom(int width, int height, PageOrientationType orientation) => new(width, height, orientation);

    public PaperSize PaperSize { get; }

    public PageOrientationType Orientation { get; }

    public int Width { get; }

    public int Height { get; }

    public bool IsCustom => PaperSize is null;
}
