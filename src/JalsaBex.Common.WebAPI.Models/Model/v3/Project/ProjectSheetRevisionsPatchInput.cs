/*
 * Batch of per-revision file-set association patches, where [Required] rejects a null list but
 * lets an empty one pass.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectSheetRevisionsPatchInput
    {
        [Required]
        public List<ProjectSheetRevisionsAssociationInput> Associations { get; set; }
    }
}
