/*
 * Summarizes one revision of a 2D sheet: its id, file and image attachments, creation date,
 * author, revision number and the ids of the file sets it belongs to.
 */
using PriraTix.JalsaBex.WebAPI.Models.Model.v2;
using System;
using System.Collections.Generic;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class Project2DSheetRevisionSummary
    {
        public int Id { get; set; }

        public Attachment FileInfo { get; set; }

        public Attachment ImageInfo { get; set; }

        public DateTime CreationDate { get; set; }

        public UserSummary Author { get; set; }

        public int Number { get; set; }

        public IEnumerable<int> FileSetIds { get; set; }
    }
}
