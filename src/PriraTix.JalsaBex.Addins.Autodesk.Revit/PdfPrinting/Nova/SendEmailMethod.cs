using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero is MAPI without a dialog, so an unset value sends silently. Only EMAIL_TYPE_MAPI_DLG (1)
   /// shows user interface.
   /// </summary>
   public enum SendEmailMethod
   {
	//
	// Summary:
	//     Use MAPI but do not prompt user interface.
	EMAIL_TYPE_MAPI_NO_DLG = 0,
	//
	// Summary:
	//     Use MAPI but prompt user interface.
	EMAIL_TYPE_MAPI_DLG = 1,
	//
	// Summary:
	//     Use SMTP protocol. No user interface.
	EMAIL_TYPE_SMTP = 2
   }
}
