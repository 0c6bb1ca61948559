using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero follows application or printer defaults. PAGE_SCALE_NONE (1) defers to the scale
   /// attribute of NVSpreadSheetJobOptions instead.
   /// </summary>
   public enum PageScale
   {
	//
	// Summary:
	//     Print according to application or printer default page settings
	PAGE_SCALE_APPDEFAULT = 0,
	//
	// Summary:
	//     Print according to chosen scale attribute of NVSpreadSheetJobOptions
	PAGE_SCALE_NONE = 1
   }
}
