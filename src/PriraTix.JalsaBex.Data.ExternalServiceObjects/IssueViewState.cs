using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueViewState", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueViewState
    {
        [DataMember]
        public ViewpointClipMode? ClipMode { get; set; }

        [DataMember]
        public SectionBox SectionBox { get; set; }

        [DataMember]
        public List<ClipPlane> ClipPlanes { get; set; }
    }
}
