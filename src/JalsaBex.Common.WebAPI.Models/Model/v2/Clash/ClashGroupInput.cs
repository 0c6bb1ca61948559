using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Clash Group API model for inputs.
    /// </summary>
    public class ClashGroupInput
    {
        /// <summary>
        /// Unique ID, used to identify Clash Groups. Unique ID format must be UUID.
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Name of the Group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Viewpoint.
        /// </summary>
        public ViewpointInput Viewpoint { get; set; }

        /// <summary>
        /// Clashes.
        /// </summary>
        public List<ClashInput> Clashes { get; set; }

        /// <summary>
        /// Unique ID of the Clash Test associated to the Clash Group.
        /// </summary>
        public string ClashTestUniqueId { get; set; }

        /// <summary>
        /// Comments.
        /// </summary>
        public List<ClashGroupCommentInput> Comments { get; set; }

        /// <summary>
        /// If set to true, clash group associated issue will be closed when at least one associated clash are in closed status.
        /// Otherwise they won't.
        /// </summary>
        public bool MustCloseAssociatedIssue { get; set; }

        /// <summary>
        /// If set to true, associated issue project status will be update to project default status when required.
        /// Otherwise no update will be done.
        /// </summary>
        public bool UpdateIssueToDefaultProjectStatus { get; set; }

        /// <summary>
        /// Closed status of the whole clash group. If set to <code>true</code>, every
        /// clash in the group will be closed.
        /// </summary>
        public bool IsClashClosed { get; set; }

        /// <summary>
        /// If set to true, injection of clash that are in closed status won't trigger issue creation.
        /// </summary>
        public bool SkipIssueCreationForClosedClashes { get; set; }

        /// <summary>
        /// If set to true, Group viewpoint and first clash will be published.
        /// </summary>
        public bool PublishGroupViewpointAndFirstClash { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClashGroupInput"/> class.
        /// </summary>
        public ClashGroupInput()
        {
            // Clashes starts as an empty list, so a group built in code or read from input without
            // a Clashes member can be iterated and added to without a null check. An explicit null
            // can still replace it through the public setter.
            Clashes = new List<ClashInput>();
            // Comments gets the same treatment as Clashes, so an empty list means the group has no
            // comments. Null appears only when it is assigned explicitly, so callers that allow
            // such input still need to check for it.
            Comments = new List<ClashGroupCommentInput>();
        }
    }
}
