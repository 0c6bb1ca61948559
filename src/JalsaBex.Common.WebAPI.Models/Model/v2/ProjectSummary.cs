/*
 * Project data returned to clients. It adds to ProjectSummaryInput the id, author, image, creation
 * date, number, optional start and end dates, and a status string.
 */
using System;
using JalsaBex.Common.WebAPI.Models.Model.v2.Common;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectSummary : ProjectSummaryInput
    {
        public int Id { get; set; }

        public UserSummary Author { get; set; }

        public AttachmentWithThumbnail Image { get; set; }

        public DateTime CreationDate { get; set; }

        public string Number { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string ProjectStatus { get; set; }
    }
}
