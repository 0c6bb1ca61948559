/*
 * Reports errors from a file-set update on sheet revisions, grouped by revision id and by file-set
 * id.
 */
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectSheetRevisionFileSetsExceptions
    {
        public List<ExceptionsWithId> SheetRevisionExceptions { get; set; }
        public List<ExceptionsWithId> ProjectFileSetExceptions { get; set; }
    }
}
