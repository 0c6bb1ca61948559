/*
 * Describes a hub's identity, data center and subscription state: a GUID and an integer id,
 * creation date, user limit, and flags for trial, expired subscription and pending deletion.
 */
using System;

namespace PriraTix.JalsaBex.WebAPI.Models.Model.v3
{
    public class HubDetailWithSubscription
    {
        public string HubGuid { get; set; }
        public int HubId { get; set; }
        public int DataCenterId { get; set; }
        public string DataCenterDescription { get; set; }
        public DateTime HubCreationDate { get; set; }
        public string HubName { get; set; }
        public int HubUserLimit { get; set; }
        public bool IsTrial { get; set; }
        public bool IsHubSubscriptionExpired { get; set; }
        public bool IsDeletionPending { get; set; }
    }
}
