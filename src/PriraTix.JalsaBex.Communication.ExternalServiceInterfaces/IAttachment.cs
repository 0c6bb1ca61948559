/*
 * Describes an attachment by id, name, byte size and URL.
 */
namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IAttachment
	{
		int Id { get; set; }
		string Name { get; set; }
		long Size { get; set; }
		string Url { get; set; }
	}
}
