using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero is the standard prompt, so an unset value still asks the user. Skipping the prompt takes
   /// PROMPT_SAVE_NONE (1), which uses the default folder and filename.
   /// </summary>
   public enum SaveDlgType
   {
	//
	// Summary:
	//     Uses standard Windows style prompt.
	PROMPT_SAVE_STNANDARD = 0,
	//
	// Summary:
	//     Do not prompt, it will then use the default folder and filename.
	PROMPT_SAVE_NONE = 1,
	//
	// Summary:
	//     Use a simplified prompt. Option to specify directory not available.
	PROMPT_SAVE_SIMPLE = 2
   }
}
