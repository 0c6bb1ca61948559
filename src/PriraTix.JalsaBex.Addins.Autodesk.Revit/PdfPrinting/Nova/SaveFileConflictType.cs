using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// The values are not contiguous: 5 and 6 are absent and DONTSAVE is 7. Code that loops over or
   /// range-checks these numbers must use the listed members. A zero default prompts the user.
   /// </summary>
   public enum SaveFileConflictType
   {
	//
	// Summary:
	//     prompt for other options
	FILE_CONFLICT_STRATEGY_PROMPT = 0,
	//
	// Summary:
	//     save auto-numbering the new file name
	FILE_CONFLICT_STRATEGY_AUTONUMBER_NEW = 1,
	//
	// Summary:
	//     save with original file name append date and time
	FILE_CONFLICT_STRATEGY_APPEND_DATE = 2,
	//
	// Summary:
	//     overwrite the conflict file
	FILE_CONFLICT_STRATEGY_OVERWRITE = 3,
	//
	// Summary:
	//     save auto-numbering the existing file name
	FILE_CONFLICT_STRATEGY_AUTONUMBER_EXIST = 4,
	//
	// Summary:
	//     do not save
	FILE_CONFLICT_STRATEGY_DONTSAVE = 7
   }
}
