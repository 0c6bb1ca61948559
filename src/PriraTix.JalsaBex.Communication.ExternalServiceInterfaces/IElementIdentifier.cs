/*
 * Identifies a model element by unique id and identifier source.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IElementIdentifier
	{
		string UniqueId { get; set; }
		ElementIdentifierType Type { get; set; }
	}
}
