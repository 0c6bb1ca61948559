using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.SharedTypes.Projects;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "ProjectAttributeFilter", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ProjectAttributeFilter
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ProjectAttributeType Type { get; set; }

        [DataMember]
        public ProjectAttributeValueFilter ProjectAttributeValueFilter { get; set; }
    }

    [DataContract(Name = "ProjectAttributeValueFilter", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class ProjectAttributeValueFilter
    {
        [DataMember]
        public string TextValue { get; set; }

        [DataMember]
        public List<int> PredefinedValue { get; set; }
    }
}
