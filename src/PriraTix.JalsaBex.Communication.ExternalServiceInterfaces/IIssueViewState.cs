/*
 * Describes view clipping: a section box with an inclusion flag, a nullable clip mode and clip
 * planes.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	public interface IIssueViewState
	{
		bool SectionBoxIncluded { get; set; }
		ViewpointClipMode? ClipMode { get; set; }
		ISectionBox SectionBox { get; set; }
		IList<IClipPlane> ClipPlanes { get; set; }
	}
}
