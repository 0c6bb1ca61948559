/*
 * Describes a hub for display with a string id, name, author, image with thumbnail, nullable
 * creation date and region.
 */
using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubDetail
    {
        public string Id { get;set; }
        public string Name { get; set; }
        public v2.UserSummary Author { get; set; }
        public v2.AttachmentWithThumbnail Image { get; set; }
        public DateTime? CreationDate { get; set; }
        public RegionSummary RegionSummary { get; set; }
    }
}
