using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// The values are explicit, and a zero default means horizontal.
   /// </summary>
   public enum TransitionsDirection
   {
	//
	// Summary:
	//     Horizontal transition direction.
	TRANSITION_DIR_HORZ = 0,
	//
	// Summary:
	//     Vertical transition direction.
	TRANSITION_DIR_VERT = 1
   }
}
