using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueFilter", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueFilter
    {
        [DataMember]
        public string Term { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public IList<int> AssignedToUserId { get; set; }

        [DataMember]
        public IList<int> AuthorUserId { get; set; }

        [DataMember]
        public IList<int> StatusIds { get; set; }

        [DataMember]
        public IList<int> TypeIds { get; set; }

        [DataMember]
        public IList<int> PriorityIds { get; set; }

        [DataMember]
        public IList<int> ProjectZoneIds { get; set; }

        [DataMember]
        public IList<int> ProjectPhaseIds { get; set; }

        [DataMember]
        public IList<int> LabelIds { get; set; }

        [DataMember]
        public IList<int> TeamIds { get; set; }

        [DataMember]
        public IList<string> Group { get; set; }

        [DataMember]
        public DateRange CreationDate { get; set; }

        [DataMember]
        public DateRange DueDate { get; set; }

        [DataMember]
        public IssueVisibility Visibility { get; set; } = IssueVisibility.All;

        [DataMember]
        public bool? IsUnlinked { get; set; }

        [DataMember]
        public List<ProjectAttributeFilter> ProjectAttributes { get; set; }
    }
}
