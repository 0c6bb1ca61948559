/*
 * Returned project template, with hub id, its own id, author, name and creation date.
 */
using System;

namespace JalsaBex.Common.WebAPI.Models.Model.v2
{
    public class ProjectTemplateSummary
    {
        public int HubId { get; set; }

        public int Id { get; set; }

        public UserSummary Author { get; set; }

        public string Name { get; set; }

        public DateTime CreationDate { get; set; }
    }
}
