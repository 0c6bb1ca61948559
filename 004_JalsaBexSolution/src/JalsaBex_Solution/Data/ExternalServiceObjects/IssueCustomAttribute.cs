using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueProjectAttribute", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueCustomAttribute
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string TextValue { get; set; }

        [DataMember]
        public IssueCustomAttributeValue IssueProjectAttributeValue { get; set; }
    }

    [DataContract(Name = "IssueProjectAttributeValue", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueCustomAttributeValue
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Color { get; set; }
    }
}
