using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero defers to the reader's default display mode. PAGE_MODE_NONE is 1, not 0, so an
   /// uninitialised value is not "none". Members 2, 3, 5 and 6 each pick a navigation panel.
   /// </summary>
   public enum PageMode
   {
	//
	// Summary:
	//     Use reader default display mode
	PAGE_MODE_VIEWERDEFAULT = 0,
	//
	// Summary:
	//     Display in none mode
	PAGE_MODE_NONE = 1,
	//
	// Summary:
	//     Display Document Outline window on seleced navigating
	PAGE_MODE_OUTLINES = 2,
	//
	// Summary:
	//     Display page thumbnails on seleced navigating.
	PAGE_MODE_PAGES = 3,
	//
	// Summary:
	//     Display in full-screen mode
	PAGE_MODE_FULLSCREEN = 4,
	//
	// Summary:
	//     Display layer tree on seleced navigating.
	PAGE_MODE_LAYERS = 5,
	//
	// Summary:
	//     Display Attachments window on seleced navigating.
	PAGE_MODE_ATTACHMENTS = 6
   }
}
