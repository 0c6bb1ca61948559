/*
 * Carries file-set ids as a public field, and [Required] fails only when that field is null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectSheetRevisionFileSetsInput
    {
        [Required]
        public ICollection<int> FileSetIds;
    }
}
