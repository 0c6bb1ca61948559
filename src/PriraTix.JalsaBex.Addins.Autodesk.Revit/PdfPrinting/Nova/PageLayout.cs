using System;
using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero defers to the reader's own layout. Values 3 and 4 are the two-column variants, and 5 and
   /// 6 the two-page variants. In each pair the lower number is left-to-right. Keep the numbers
   /// fixed when adding members, because stored or passed integers depend on them.
   /// </summary>
   public enum PageLayout
   {
	//
	// Summary:
	//     Use default page layout configured in reader
	PAGE_LAY_VIEWERDEF = 0,
	//
	// Summary:
	//     Single page view
	PAGE_LAY_SINGLE = 1,
	//
	// Summary:
	//     Continues column view
	PAGE_LAY_COLUMN = 2,
	//
	// Summary:
	//     Two columns left to right, each page covering two columns
	PAGE_LAY_TWOCOL_LEFT = 3,
	//
	// Summary:
	//     Two columns right to left, each page covering two columns
	PAGE_LAY_TWOCOL_RIGHT = 4,
	//
	// Summary:
	//     Two pages, left to right. The left page is a single page.
	PAGE_LAY_TWOPAGE_LEFT = 5,
	//
	// Summary:
	//     Two pages, right to left. The right page is a single page.
	PAGE_LAY_TWOPAGE_RIGHT = 6
   }
}
