using PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova;
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.PdfPrinting.Nova
{	
   /// <summary>
   /// Zero means millimetres, so an unset value reads paper sizes as millimetres. The enum only
   /// labels the unit and performs no conversion.
   /// </summary>
   public enum Units
   {
	//
	// Summary:
	//     Paper dimension in millimeters
	NOVA_UNITS_MILIMETERS = 0,
	//
	// Summary:
	//     Paper dimension in centimeters
	NOVA_UNITS_CENTIMETERS = 1,
	//
	// Summary:
	//     Paper dimension in inches
	NOVA_UNITS_INCHES = 2
   }
}
