using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using JalsaBex.Common.WebAPI.Models.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    /// <summary>
    /// Project Issue Status
    /// </summary>
    public class ProjectIssueStatusUpdate : ColoredNamedItem
    {
        /// <summary>
        /// Project Issue Status ID
        /// </summary>
        [Required]
        [Min(1)]
        public int Id { get; set; }

        /// <summary>
        /// Teams allowed to set the issue to this status. Empty means all users can set it.
        /// <remarks>
        /// This is a backwards compatible feature allowing to update all teams allowed and get them in the model.
        /// One should only use and look at TeamIssueStatus for full control.
        /// </remarks>
        /// </summary>
        public List<int> ProjectTeamIds { get; set; }
    }
}
