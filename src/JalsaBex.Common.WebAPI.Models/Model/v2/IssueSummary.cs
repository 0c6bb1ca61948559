using PriraTix.JalsaBex.Common.SharedTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Issue summary
    /// </summary>
    public class IssueSummary
    {
        /// <summary>
        /// Issue Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Project Id
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// Issue title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Issue number
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Issue description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Issue group (sometimes referenced as level)
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Issue Author
        /// </summary>
        public UserSummary Author { get; set; }

        /// <summary>
        /// Issue AssignedTo
        /// </summary>
        public UserSummary AssignedTo { get; set; }

        /// <summary>
        /// Issue Modification Author
        /// </summary>
        public UserSummary LastModificationAuthor { get; set; }

        /// <summary>
        /// Last modification date, only set if an attribute is changed. Doesn't
        /// include when comments are added.
        /// </summary>
        public DateTime? LastModificationDate { get; set; }

        /// <summary>
        /// Due Date
        /// </summary>
        public DateTime? DueDate { get; set; }

        /// <summary>
        /// Issue creation date. Doesn't include imported date, which is
        /// stored in 'Source'.
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Issue closing/Completion date.
        /// </summary>
        public DateTime? ClosingDate { get; set; }

        /// <summary>
        /// The default viewpoint id of the issue
        /// </summary>
        public int? DefaultViewpointId { get; set; }

        /// <summary>
        /// List of disciplines
        /// </summary>
        public List<ProjectIssueDiscipline> Disciplines { get; set; }

        /// <summary>
        /// The project phase to which the issue relates
        /// </summary>
        public ProjectPhase ProjectPhase { get; set; }

        /// <summary>
        /// The project zone to which the issue relates
        /// </summary>
        public ProjectZone ProjectZone { get; set; }

        /// <summary>
        /// Priority
        /// </summary>
        public ProjectIssuePriority Priority { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public ProjectIssueStatus Status { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        public ProjectIssueType Type { get; set; }

        /// <summary>
        /// Confidentiality information
        /// </summary>
        public IssueConfidentiality Confidentiality { get; set; }

        /// <summary>
        /// Notification info
        /// </summary>
        public IssueNotifyList NotifyList { get; set; }

        /// <summary>
        /// Attributes informations
        /// </summary>
        public List<IssueProjectAttribute> CustomAttributes { get; set; }

        /// <summary>
        /// Source information of the issue
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SourceType CreationSource { get; set; }

        /// <summary>
        /// Viewpoints associated with this issues
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<ViewpointSummary> Viewpoints { get; set; }

        /// <summary>
        /// Flag indicating the issue is to be created as protected when imported or updated
        /// </summary>
        public bool IsRestricted { get; set; }

        /// <summary>
        /// Viewer URL
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ViewerUrl { get; set; }

        /// <summary>
        /// Attributes to highlight
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<string> AttributesToHighlight { get; set; }

        /// <summary>
        /// Count of comments for the issue.
        /// </summary>
        public int? CommentsCount { get; set; }

        /// <summary>
        /// Count of pictures for the issue.
        /// </summary>
        public int? AttachmentsCount { get; set; }
    }
}
