// Stand-in for the Revit API's IFC export options (Autodesk.Revit.DB and Autodesk.Revit.DB.IFC, RevitAPI.dll; not served here): the options keep what the add-in sets.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class IFCExportOptions
    {
        public IFCVersion FileVersion { get; set; }

        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;

        public int SpaceBoundaryLevel { get; set; }

        public bool ExportBaseQuantities { get; set; }

        /// <summary>The named options passed on to the exporter.</summary>
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>();

        public void AddOption(string name, string value) => Options[name] = value;
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCFileFormat
    {
        Ifc,
        IfcXML,
        IfcZIP,
        IfcXMLZIP,
        IfcJSON,
    }
}
