using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Each value matches the minor digit of PDF 1.x, so 1.3 is 3 and 1.7 is 7. No member is 0, so
   /// default(NovaVersions) names no version.
   /// </summary>
   public enum NovaVersions
   {
	//
	// Summary:
	//     Code for PDF 1.3 compatibility
	PDF_VERSION_13 = 3,
	//
	// Summary:
	//     Code for PDF 1.4 compatibility
	PDF_VERSION_14 = 4,
	//
	// Summary:
	//     Code for PDF 1.5 compatibility
	PDF_VERSION_15 = 5,
	//
	// Summary:
	//     Code for PDF 1.6 compatibility
	PDF_VERSION_16 = 6,
	//
	// Summary:
	//     Code for PDF 1.7 compatibility
	PDF_VERSION_17 = 7
   }
}
