using System;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.Clash
{
    /// <summary>
    /// Model year used to create on issue along with its viewpoints from single issue path, the OperaionId is defined
    /// by the url
    /// </summary>
    public class SingleIssueWithClashesAndViewpoints
    {
        /// <summary>
        /// The System operation identifier, used for notification purpose.
        /// </summary>
        [Required]
        public Guid OperationId { get; set; }

        /// <summary>
        /// The Issue and the viewpoints to create. Issue.OperationId must be null.
        /// </summary>
        [Required]
        public IssueWithClashesAndViewpoints Issue { get; set; }
    }
}
