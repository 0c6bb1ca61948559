using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "Issue", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class Issue
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int ProjectId { get; set; }

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public IssuePriority Priority { get; set; }

        [DataMember]
        public int? PriorityId { get; set; }

        [DataMember]
        public IssueStatus Status { get; set; }

        [DataMember]
        public int? StatusId { get; set; }

        [DataMember]
        public IssueType Type { get; set; }

        [DataMember]
        public int? TypeId { get; set; }

        [DataMember]
        public int? ProjectPhaseId { get; set; }

        [DataMember]
        public int? ProjectZoneId { get; set; }

        [DataMember]
        public User AssignedToUser { get; set; }

        [DataMember]
        public bool IsRestricted { get; set; }

        [DataMember]
        public List<IssueProjectAttribute> IssueProjectAttributes { get; set; }
    }
}
