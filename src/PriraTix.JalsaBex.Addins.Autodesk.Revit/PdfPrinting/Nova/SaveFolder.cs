using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Members start at 1, so default(SaveFolder) (0) names no folder. SAVEFOLDER_CUSTOM (3) relies
   /// on a folder being supplied elsewhere.
   /// </summary>
   public enum SaveFolder
   {
	//
	// Summary:
	//     PDF file is saved in application default folder.
	SAVEFOLDER_APPLICATION = 1,
	//
	// Summary:
	//     PDF file is save to last used folder.
	SAVEFOLDER_LAST = 2,
	//
	// Summary:
	//     PDF file is save to the user defined custom folder.
	SAVEFOLDER_CUSTOM = 3,
	//
	// Summary:
	//     PDF file is save to My Documents folder.
	SAVEFOLDER_MYDOCUMENTS = 4
   }
}
