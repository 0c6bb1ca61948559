/*
 * Bundles an issue's comments, changesets and attachments into one serializable record.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;

namespace PriraTix.JalsaBex.Data.ExternalServiceObjects
{
    [DataContract(
        Name = "IssueExtendedInfo",
        Namespace = "http://JalsaBex.co/ExternalClientService/2017/07")]
    public class IssueExtendedInfo : IIssueExtendedInfo
    {
        /// <summary>
        /// None of the three lists is initialized here, so each stays null until it is assigned or
        /// deserialized.
        /// </summary>
        [DataMember]
        public IList<IComment> Comments { get; set; }

        [DataMember]
        public IList<IChangeSet> Changesets { get; set; }

        [DataMember]
        public IList<IAttachment> Attachments { get; set; }
    }
}
