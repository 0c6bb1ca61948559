/*
 * PublishExportException subtype that passes its message to the base constructor unchanged.
 */
using PriraTix.JalsaBex.Addins.Common.Exceptions;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Exceptions;

public class InstanceWithRotationException : PublishExportException
{
	public InstanceWithRotationException(string message)
		: base(message)
	{
	}
}
