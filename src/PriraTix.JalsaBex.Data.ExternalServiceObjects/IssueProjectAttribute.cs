using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueProjectAttribute", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueProjectAttribute
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool IsMandatory { get; set; }

        /// <summary>Value of a text attribute.</summary>
        [DataMember]
        public string FreeFormValue { get; set; }

        /// <summary>Chosen value of a predefined attribute.</summary>
        [DataMember]
        public IssueProjectAttributeValue IssueProjectAttributeValue { get; set; }
    }

    [DataContract(Name = "IssueProjectAttributeValue", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueProjectAttributeValue
    {
        /// <summary>Id of the chosen project attribute value.</summary>
        [DataMember]
        public int Value { get; set; }

        [DataMember]
        public string Color { get; set; }
    }
}
