using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// A zero default leaves magnification to the viewer. PAGE_MAGN_PERCENT (5) needs a percentage
   /// that this enum does not carry, so the caller must supply it separately. Keep the explicit
   /// values unchanged.
   /// </summary>
   public enum PageMagnification
   {
	//
	// Summary:
	//     Uses viewer default display mode
	PAGE_MAGN_VIEWERDEFAULT = 0,
	//
	// Summary:
	//     Uses PDF default display mode
	PAGE_MAGN_DEFAULT = 1,
	//
	// Summary:
	//     Fits PDF view page to width
	PAGE_MAGN_FITWIDTH = 2,
	//
	// Summary:
	//     Fits PDF view page to height
	PAGE_MAGN_FITHEIGHT = 3,
	//
	// Summary:
	//     Fits PDF view page to width and height
	PAGE_MAGN_FITPAGE = 4,
	//
	// Summary:
	//     Fits PDF view page to a given percent of page
	PAGE_MAGN_PERCENT = 5,
	//
	// Summary:
	//     Fits PDF view page to visible page extends
	PAGE_MAGN_FITVISIBLE = 6
   }
}
