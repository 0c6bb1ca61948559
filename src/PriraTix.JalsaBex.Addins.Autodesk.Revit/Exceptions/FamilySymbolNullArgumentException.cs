/*
 * ArgumentNullException subtype created only through its parameterless constructor.
 */
using System;

namespace PriraTix.JalsaBex.Addins.Autodesk.Revit.Exceptions;

public class FamilySymbolNullArgumentException : ArgumentNullException
{
	public FamilySymbolNullArgumentException()
	{
	}
}
