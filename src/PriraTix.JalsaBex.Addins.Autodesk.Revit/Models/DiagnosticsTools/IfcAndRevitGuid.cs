/*
 * Holds two strings, RevitId and IfcShortGuid, with no checks or conversion.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Models.DiagnosticsTools
{
    public class IfcAndRevitGuid
    {
        public string RevitId { get; set; }
        public string IfcShortGuid { get; set; }
    }
}
