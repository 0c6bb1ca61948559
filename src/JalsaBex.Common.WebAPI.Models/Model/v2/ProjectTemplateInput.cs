/*
 * Named template input that points at a source project by id; SourceProjectId must pass both
 * Required and Min(1).
 */
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;
using System.ComponentModel.DataAnnotations;
using JalsaBex.Common.WebAPI.Models.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectTemplateInput : NamedItem
    {
        [Required]
        [Min(1)]
        public int SourceProjectId { get; set; }
    }
}
