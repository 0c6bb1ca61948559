/*
 * Holds one comment on a clash: content, date and author name, keyed by id and unique id.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IClashComment
	{
		int Id { get; set; }
		int ClashIssueId { get; set; }
		string UniqueId { get; set; }
		string Content { get; set; }
		DateTime Date { get; set; }
		string Author { get; set; }
	}
}
