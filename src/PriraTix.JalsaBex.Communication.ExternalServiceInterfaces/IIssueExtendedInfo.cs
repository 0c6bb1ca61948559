/*
 * Bundles an issue's comments, changesets and attachments, as GetIssueExtendedInfo returns them.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueExtendedInfo
	{
		IList<IComment> Comments { get; set; }
		IList<IChangeSet> Changesets { get; set; }
		IList<IAttachment> Attachments { get; set; }
	}
}
