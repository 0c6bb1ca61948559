/*
 * Targets one sheet revision by id with JSON Patch operations over its FileSets list.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using Marvin.JsonPatch.Operations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectSheetRevisionsAssociationInput
    {
        [Required]
        public int RevisionId;

        [Required]
        public List<Operation<ProjectSheetRevisionsAssociationPatch>> Operations { get; set; }
    }

    /// <summary>
    /// Patch target whose only member, FileSets, is the list of file-set ids that the operations
    /// edit.
    /// </summary>
    public class ProjectSheetRevisionsAssociationPatch
    {
        public List<int> FileSets;
    }
}
