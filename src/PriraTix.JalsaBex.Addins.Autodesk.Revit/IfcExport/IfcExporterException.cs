/*
 * Exception type for the IFC export code, carrying a message and optionally the exception that
 * caused it.
 */
namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.IfcExport;

public class IfcExporterException : Exception
{
    public IfcExporterException(string message)
        : base(message)
    {
    }

    public IfcExporterException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
