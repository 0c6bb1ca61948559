/*
 * Lists the team ids and user ids that an issue notification targets, as a serializable contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueNotificationList", Namespace = "http://JalsaBex.co/ExternalClientService/2015/11/IssueNotificationList")]
    public class IssueNotificationList : IIssueNotificationList
    {
        public IssueNotificationList()
        {
            // Both lists start empty when built in code. Deserialization bypasses this
            // constructor, so absent members come back null.
            TeamIds = new List<int>();
            UserIds = new List<int>();
        }

        [DataMember]
        public IEnumerable<int> TeamIds { get; set; }

        [DataMember]
        public IEnumerable<int> UserIds { get; set; }
    }
}
