using System;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    /// <summary>
    /// Public auto-properties satisfy both interfaces. Of ICommentOutput's members, only
    /// SnapshotUrl and ThumbnailUrl can be set through it.
    /// </summary>
    [DataContract(Name = "Comment", Namespace = "http://JalsaBex.co/ExternalClientService/")]
    public class Comment : IComment, ICommentOutput
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int IssueId { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string AuthorTitle { get; set; }

        [DataMember]
        public string AuthorEmail { get; set; }

        [DataMember]
        public string AuthorAvatarUrl { get; set; }

        [DataMember]
        public int ViewpointId { get; set; }

        [DataMember]
        public string SnapshotUrl { get; set; }

        [DataMember]
        public string ThumbnailUrl { get; set; }
    }
}
