using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueSortInfos", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueSortInfos
    {
        [DataMember]
        public SortByDirection SortDirection { get; set; }

        [DataMember]
        public SortByField SortField { get; set; }

        [DataMember]
        public int? CustomAttributeId { get; set; }
    }
}
