using System.Collections.Generic;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// Groups clashes from one clash test and links them to an issue viewpoint. A null UniqueId is
	/// the only sign that the group is not on the server yet, so leave it unset on a group about to
	/// be created. Both flags default to false when unset: the linked issue then stays open when
	/// its clashes are fixed, and closed clashes still get issues created for them.
	/// </summary>
	public interface IClashGroup
	{
		/// <summary>
		/// Unique Identifier is always null when the clash group object is about to be created.
		/// </summary>
		/// <remarks>This is used to test, like in Unit Tests, if the object already exists on the server.  Having it to null means it does not exist yet.</remarks>
		string UniqueId { get; set; }
		/// <summary>
		/// Issue ID is useful when the clash group needs to be used to create another viewpoint on
		/// it. If omitted, the call will fail. Required only during API calls. 
		/// </summary>
		/// <remarks>This property exists so the add-in can keep a clash group object in memory after its being called initially using the CreateIssueViewpoint call.  Without it, the addin could not use it as a parameter to create other viewpoints.</remarks>
		IIssueViewpoint IssueViewpoint { get; set; }
		/// <summary>
		/// Name of the Clash Group.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Clashes linked to this Clash Group.
		/// </summary>
		ICollection<IClash> Clashes { get; set; }
		/// <summary>
		/// Clash Test to which the Clash Group belongs.
		/// </summary>
		IClashTest ClashTest { get; set; }
		/// <summary>
		/// Clash Group comments are not filled at all
		/// </summary>
		ICollection<IClashGroupComment> Comments { get; set; }
		/// <summary>
		/// Flag if the issue linked to this Clash Group should be closed when the clashes are
		/// fixed/resolved.
		/// </summary>
		bool MustCloseAssociatedIssue { get; set; }
		/// <summary>
		/// <para>Skip the creation of an issue for the clashes added to the clash group which
		/// are themselves already closed during the passed clash test.</para>
		/// <para>For example if:</para>
		/// <list type="bullet">
		/// <item>Clash ABC is active</item>
		/// <item>Clash DEF is active</item>
		/// <item>It's their first clash test run, so no issues exist because of them.</item>
		/// </list>
		/// When doing the second clash test run, the following happens:
		/// <list type="bullet">
		/// <item>Clash ABC is closed</item>
		/// <item>Clash DEF is active</item>
		/// <item>Clash GHI is new.</item>
		/// </list>
		/// Clash ABC issue won't be created.  Clash DEF issue will not be updated, and Clash GHI issue
		/// will be created.
		/// </summary>
		bool SkipIssueCreationForClosedClashes { get; set; }
	}
}
