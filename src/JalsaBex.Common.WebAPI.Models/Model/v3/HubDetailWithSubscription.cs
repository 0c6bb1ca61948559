using System;
using JalsaBex.Common.WebAPI.Models.Model.v2;
using Newtonsoft.Json;

namespace JalsaBex.Common.WebAPI.Models.Model.v3 {
    /// <summary>
    /// Hub summary with subscription flags. HubDetailWithUsage derives from it, so members added
    /// here also appear in that output. HubCreationDate is non-nullable, so an unset value reads
    /// DateTime.MinValue rather than null.
    /// </summary>
    public class HubDetailWithSubscription {
        
        /// <summary>
        /// GUID of the hub.
        /// </summary>
        public string HubGuid { get; set; }

        /// <summary>
        /// ID of the hub.
        /// </summary>
        public int HubId { get; set; }

        /// <summary>
        /// ID of the datacenter.
        /// </summary>
        public int DataCenterId { get; set; }

        /// <summary>
        /// Description of the DataCenter.
        /// </summary>
        public string DataCenterDescription { get; set; }
        
        /// <summary>
        /// Date when the hub was created.
        /// </summary>
        public DateTime HubCreationDate { get; set; }
        
        /// <summary>
        /// Hub name.
        /// </summary>
        /// <example>demoHub</example>
        public string HubName { get; set; }
    
        /// <summary>
        /// Max number of active users allowed for the hub (fluctuates as the subscription plan changes).
        /// </summary>
        public int HubUserLimit { get; set; }
        
        /// <summary>
        /// Is the hub currently in 'trial' mode.
        /// </summary>
        public bool IsTrial { get; set; }

        /// <summary>
        /// Is the hub subscription expired.
        /// </summary>
        public bool IsHubSubscriptionExpired { get; set; }

        /// <summary>
        /// You can't interact with a hub that is not anymore available in database (hub detelation).
        /// </summary>
        public bool IsDeletionPending { get; set; }
        
    }
}
