/*
 * Holds an id with a compressed byte array of elements.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueHiddenElements
	{
		int Id { get; set; }
		byte[] CompressedElements { get; set; }
	}
}
