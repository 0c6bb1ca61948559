/*
 * Describes one clash between two identified elements, with its position, comments, owning
 * viewpoint and a Version; IssueId and ClashTest remain here only as obsolete members marked as
 * moved to the clash group.
 */
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IClash
	{
		int Id { get; set; }
		int IssueViewpointId { get; set; }
		[Obsolete("Moved to ClashGroup")]
		int IssueId { get; set; }
		string Name { get; set; }
		string UniqueId { get; set; }
		IPoint3D Position { get; set; }
		ICollection<IClashComment> Comments { get; set; }
		IElementIdentifier Element1 { get; set; }
		IElementIdentifier Element2 { get; set; }
		[Obsolete("Moved to ClashGroup")]
		IClashTest ClashTest { get; set; }
		IIssueViewpoint Viewpoint { get; set; }
		Version Version { get; set; }
	}
}
