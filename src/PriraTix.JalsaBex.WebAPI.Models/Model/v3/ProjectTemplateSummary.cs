/*
 * Summarizes a project template with its hub's string id, its own integer id, author, name and
 * creation date.
 */
using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class ProjectTemplateSummary
    {
        public string HubId { get; set; }
        public int Id { get; set; }
        public v2.UserSummary Author { get; set; }
        public string Name { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
