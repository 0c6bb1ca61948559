using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Levels run 1 to 4, weakest to strongest. No member stands for 0, so a zero value names no
   /// encryption level.
   /// </summary>
   public enum SecurityLevel
   {
	//
	// Summary:
	//     40 bits RC4 encryption
	SECURITY_40BITS = 1,
	//
	// Summary:
	//     128bits RC4 encryption
	SECURITY_128BITS = 2,
	//
	// Summary:
	//     128bits AES encryption
	SECURITY_128AES = 3,
	//
	// Summary:
	//     256bits AES encryption
	SECURITY_256AES = 4
   }
}
