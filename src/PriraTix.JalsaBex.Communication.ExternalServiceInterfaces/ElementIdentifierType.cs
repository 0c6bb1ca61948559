/*
 * Names element identifier sources; RevitElementId and Other alias 1 and 2.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public enum ElementIdentifierType
	{
		Revit = 1,
		Navisworks = 2,
		RevitElementId = Revit,
		Other = Navisworks
	}
}
