/*
 * Pairs an integer id with a name, a general lookup shape.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIdNameProperty
	{
		int Id { get; set; }
		string Name { get; set; }
	}
}
