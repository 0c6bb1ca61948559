// Stand-in for Revit.IFC.Export's exporter server (the open-source Revit IFC exporter; not served here): the server identity the add-in's wrapper overrides.
using System;
using Autodesk.Revit.DB.ExternalService;

namespace Revit.IFC.Export.Exporter
{
    /// <summary>
    /// Lacks the library's IExporterIFC export methods.
    /// </summary>
    public class Exporter : IExternalServer
    {
        public static readonly Guid ServerId = new Guid("3ee5ba8b-7fc0-4c3b-8a2b-fb6f76a5ee3a");

        public virtual Guid GetServerId() => ServerId;

        public virtual string GetName() => "IFC exporter";

        public virtual string GetVendorId() => "IFCX";

        public virtual string GetDescription() => "IFC open source exporter";
    }
}
