using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// The numbers are explicit, and 0 opens a normal window. Only RUN_HIDDEN (2) leaves no taskbar
   /// button.
   /// </summary>
   public enum RunAs
   {
	//
	// Summary:
	//     Launch program in normal window
	RUN_NORMAL = 0,
	//
	// Summary:
	//     Launch program in minimized window, minimized title button on taskbar.
	RUN_MINIMIZED = 1,
	//
	// Summary:
	//     Launch program in hidden window, no title button on taskbar.
	RUN_HIDDEN = 2
   }
}
