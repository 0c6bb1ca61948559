/*
 * Mirrors the clash comment shape for clash groups, tying each comment to its group through
 * ClashGroupIssueId.
 */
using System;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// Currently unused.
	/// </summary>
	public interface IClashGroupComment
	{
		int Id { get; set; }
		int ClashGroupIssueId { get; set; }
		string UniqueId { get; set; }
		string Content { get; set; }
		DateTime Date { get; set; }
		string Author { get; set; }
	}
}
