using System.Runtime.Serialization;
using PriraTix.JalsaBex.Common.SharedTypes;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(Name = "IssueViewpoint", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class IssueViewpoint
    {
        [DataMember]
        public int? Id { get; set; }

        [DataMember]
        public int IssueId { get; set; }

        [DataMember]
        public SourceType Source { get; set; }

        [DataMember]
        public string ViewUniqueId { get; set; }

        [DataMember]
        public ViewType ViewType { get; set; }

        [DataMember]
        public string ViewName { get; set; }

        [DataMember]
        public string ModelName { get; set; }

        [DataMember]
        public byte[] Snapshot { get; set; }

        [DataMember]
        public string SnapshotUrl { get; set; }

        [DataMember]
        public string ThumbnailUrl { get; set; }

        [DataMember]
        public CameraInformation CameraInformation { get; set; }

        [DataMember]
        public IssueViewState ViewState { get; set; }

        [DataMember]
        public bool HasHiddenElements { get; set; }

        [DataMember]
        public byte[] CompressedHiddenElements { get; set; }

        [DataMember]
        public bool HasSelectedElements { get; set; }

        [DataMember]
        public byte[] CompressedSelectedElements { get; set; }

        [DataMember]
        public bool IsDefault { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool WasCreatedFromSheetInstance { get; set; }

        [DataMember]
        public Point3D ManualLocation { get; set; }

        [DataMember]
        public string RevitSheetUniqueId { get; set; }
    }
}
