/*
 * Extends the sheet revision summary with its sheet instances and full file-set details, alongside
 * the file-set ids it inherits.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class Project2DSheetRevisionDetail : Project2DSheetRevisionSummary
    {
        public IEnumerable<Project2DSheetInstanceDetail> Instances { get; set; }

        public IEnumerable<ProjectFileSetDetails> FileSets { get; set; }
    }
}
