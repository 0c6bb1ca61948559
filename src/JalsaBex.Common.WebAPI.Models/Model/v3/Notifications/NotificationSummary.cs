/*
 * Describes one notification for the client, with its read state, kind and creation time, plus
 * nullable links to an issue, a sender, a due date, a project, a hub or a report name.
 */
using System;
using PriraTix.JalsaBex.Common.SharedTypes.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JalsaBex.Common.WebAPI.Models.Model.v3.Notifications
{
    public class NotificationSummary
    {
        public int Id { get; set; }
        public bool IsRead { get; set; }
        /// <summary>
        /// StringEnumConverter writes Type as its enum member name instead of its number, so
        /// clients receive a readable string.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public NotificationType Type { get; set; }
        public DateTime CreationDate { get; set; }
        public int? IssueNumber { get; set; }
        public int? FromUserId { get; set; }
        public string FromUserFullName { get; set; }
        public DateTime? IssueDueDate { get; set; }
        public int? ProjectId { get; set; }
        public int? HubId { get; set; }
        public string ReportName { get; set; }
    }
}
