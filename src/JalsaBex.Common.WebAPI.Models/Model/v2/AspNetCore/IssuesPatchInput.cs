using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Properties;
using Json.Patch;

namespace JalsaBex.Common.WebAPI.Models.Model.v2.AspNetCore
{
    /// <summary>
    /// Request body that applies one set of JSON Patch operations to several issues. IssueIds may
    /// hold at most 250 entries, and an empty array still passes Required.
    /// </summary>
    public class IssuesPatchInput
    {
        /// <summary>
        /// Gets or sets the issue IDs.
        /// </summary>
        [Required]
        [MaxLength(250, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.MultiEdit_MaxIssuesCountReached))]
        public int[] IssueIds { get; set; }

        /// <summary>
        /// Gets or sets the JSON patch operations.
        /// </summary>
        [Required]
        public IEnumerable<PatchOperation> Operations { get; set; }
    }
}
