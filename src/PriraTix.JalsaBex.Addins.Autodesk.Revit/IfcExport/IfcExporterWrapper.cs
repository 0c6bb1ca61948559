/*
 * Defines an IFC exporter with a fixed name, description, vendor id and server GUID.
 */
using Revit.IFC.Export.Exporter;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class IfcExporterWrapper : Exporter
{
    /// <summary>
    /// The new keyword hides the base ServerId, and GetServerId returns this value.
    /// </summary>
    public new static readonly Guid ServerId = new Guid("AC9C4F07-0BED-44CD-95CA-5A37BCD28D85");

    public override string GetDescription()
    {
        return "Telrevex Konekt using the IFC open source exporter";
    }

    public override string GetName()
    {
        return "Telrevex Konekt IFC exporter";
    }

    public override Guid GetServerId()
    {
        return ServerId;
    }

    public override string GetVendorId()
    {
        return "BIM Track IFCX";
    }
}
