using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// The numbers are explicit and run 0 to 2. A zero-initialised field therefore means
   /// OVERLAY_REPEAT_NONE, which never repeats the overlay.
   /// </summary>
   public enum OverlayRepeatType
   {
	//
	// Summary:
	//     Do not repeat the overlay page
	OVERLAY_REPEAT_NONE = 0,
	//
	// Summary:
	//     Only repeat the overlay page outside the page range
	OVERLAY_REPEAT_LAST = 1,
	//
	// Summary:
	//     Repeat the overlay page for all pages in the main document
	OVERLAY_REPEAT_ALL = 2
   }
}
