using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Members start at 1. A zero default(PdfaType) therefore matches neither PDF/A level.
   /// </summary>
   public enum PdfaType
   {
	//
	// Summary:
	//     PDF/A-1a compatibility
	PDFA_1A = 1,
	//
	// Summary:
	//     PDF/A-1b compatibility
	PDFA_1B = 2
   }
}
