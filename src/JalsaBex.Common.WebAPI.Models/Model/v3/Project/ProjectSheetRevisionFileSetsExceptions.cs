/*
 * Groups per-id error lists into two collections, one for sheet revisions and one for project file
 * sets.
 */
using System.Collections.Generic;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Project
{
    public class ProjectSheetRevisionFileSetsExceptions
    {
        public List<ExceptionsWithId> SheetRevisionExceptions { get; set; }
        public List<ExceptionsWithId> ProjectFileSetExceptions { get; set; }
    }
}
