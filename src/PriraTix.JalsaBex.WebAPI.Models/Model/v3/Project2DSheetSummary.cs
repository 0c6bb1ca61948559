/*
 * Summarizes a 2D sheet with its name, unique id, optional folder, version number, active version
 * date and file-set ids.
 */
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class Project2DSheetSummary
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string UniqueId { get; set; }

        public int? FolderId { get; set; }

        public int Version { get; set; }

        public IEnumerable<int> FileSets { get; set; }

        public DateTime ActiveVersionDate { get; set; }
    }
}
